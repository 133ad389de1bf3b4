/*
 * Tracking event whose extra payload, obj, is any CustomTrackingEventData; the base constructor
 * stores the shared header fields.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CustomTrackingEvent: TrackingEvent
    {
        public CustomTrackingEventData obj;

        public CustomTrackingEvent(int seqId, int[] contexts, string createdDate, string type, CustomTrackingEventData obj) :
            base(seqId, contexts, createdDate, type)
        {
            this.obj = obj;
        }
    }
}
