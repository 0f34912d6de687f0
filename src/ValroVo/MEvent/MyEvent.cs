/*
 * Holds the functions bound to one event type under increasing bind ids and calls them all when
 * fired.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValroVo.MEvent
{
    internal class MyEvent
    {
        private readonly eEventType mEventId;
        private int mBindIdCount;
        public eEventType EventId => mEventId;

        private readonly Dictionary<int, EventFunc> mEventFuncDict = new Dictionary<int, EventFunc>();

        public MyEvent(eEventType eventId)
        {
            mEventId = eventId;
            mBindIdCount = 0;
        }
        
        public void Fire(params object[] args)
        {
            // Iterates a copy, so functions may bind or unbind during Fire; the set called is the
            // one present when Fire began.
            foreach (var eventFunc in mEventFuncDict.Values.ToList())
            {
                eventFunc(args);
            }
        }

        public EventObject Bind(EventFunc eventFunc)
        {
            // Pre-increment makes the first id 1, so 0 is never issued.
            var obj = new EventObject(mEventId, ++mBindIdCount);
            mEventFuncDict.Add(obj.BindId, eventFunc);
            return obj;
        }

        public void UnBind(EventObject obj)
        {
            if (obj.EventId == mEventId)
            {
                mEventFuncDict.Remove(obj.BindId);
            }
        }
    }
}
