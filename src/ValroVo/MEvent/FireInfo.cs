/*
 * Queued fire request holding an event type and its arguments until EventManager.OnUpdate fires
 * it.
 */
namespace ValroVo.MEvent
{
    internal class FireInfo
    {
        public eEventType EventId;
        public object[] Args;

        public FireInfo(eEventType eventId, params object[] args)
        {
            EventId = eventId;
            Args = args;
        }
    }
}
