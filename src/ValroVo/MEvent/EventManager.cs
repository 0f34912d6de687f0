/*
 * Routes events by type. Bind creates a per-type MyEvent on first use and returns a handle for
 * UnBind. Fire calls the bound functions at once, and FireNextFrame queues a call that OnUpdate
 * delivers later.
 */
using System.Collections.Generic;

namespace ValroVo.MEvent
{
    public class EventManager : Singleton<EventManager>
    {
        private readonly List<FireInfo> mNeedFireEventList = new List<FireInfo>();
        private readonly Dictionary<eEventType, MyEvent> mEventDict = new Dictionary<eEventType, MyEvent>();

        /// <summary>
        /// Empties the queue, then fires the events FireNextFrame queued before. Each event is
        /// looked up again at fire time; one queued by a handler fires on the next update.
        /// </summary>
        public void OnUpdate()
        {
            var fireList = mNeedFireEventList.ToArray();
            mNeedFireEventList.Clear();
            foreach (var fI in fireList)
            {
                if (mEventDict.TryGetValue(fI.EventId, out var @event))
                {
                    @event.Fire(fI.Args);
                }
            }
        }

        public EventObject Bind(eEventType eventId, EventFunc eventFunc)
        {
            // A null function gets the default handle, whose BindId 0 is never issued by MyEvent,
            // so unbinding it removes nothing.
            return eventFunc == null ? default : GetEvent(eventId).Bind(eventFunc);
        }

        public void UnBind(EventObject obj)
        {
            if (mEventDict.TryGetValue(obj.EventId, out var @event))
            {
                @event.UnBind(obj);
            }
        }

        public void Fire(eEventType eventId,params object[] args)
        {
            // Firing a type that was never bound does nothing and creates no entry.
            if (mEventDict.TryGetValue(eventId, out var @event))
            {
                @event.Fire(args);
            }
        }

        public void FireNextFrame(eEventType eventId, params object[] args)
        {
            // Requests for a type with no MyEvent yet are dropped, not kept for a later Bind.
            if (mEventDict.TryGetValue(eventId, out var @event))
            {
                mNeedFireEventList.Add(new FireInfo(@event.EventId, args));
            }
        }
        
        private MyEvent GetEvent(eEventType eventId)
        {
            // Entries are created lazily and never removed, even after every function is unbound.
            if (!mEventDict.ContainsKey(eventId))
            {
                mEventDict.Add(eventId, new MyEvent(eventId));
            }
            return mEventDict[eventId];
        }
    }
}
