/*
 * Tracking event that carries two payloads, a StandardTrackingEventData in typeData and a
 * CustomTrackingEventData in obj, alongside the header fields the base constructor stores.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class StandardTrackingEvent : TrackingEvent
    {
        public StandardTrackingEventData typeData;
        public CustomTrackingEventData obj;

        public StandardTrackingEvent(int seqId, int[] contexts, string createdDate, string type, StandardTrackingEventData typeData, CustomTrackingEventData obj) :
            base(seqId, contexts, createdDate, type)
        {
            this.typeData = typeData;
            this.obj = obj;
        }
    }
}
