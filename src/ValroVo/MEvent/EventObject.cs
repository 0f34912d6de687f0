/*
 * Handle from a bind: the event type plus the bind id needed to unbind it.
 */
namespace ValroVo.MEvent
{
    public struct EventObject
    {
        public eEventType EventId;
        public int BindId;

        public EventObject(eEventType eventId,int bindId)
        {
            EventId = eventId;
            BindId = bindId;
        }
    }
}
