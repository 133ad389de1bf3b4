/*
 * Shared header for every tracking event: sequence id, context ids, creation date as text and
 * type; subclasses add payload fields on top.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class TrackingEvent
    {
        public int seqId;
        public int[] contexts;
        public string createdDate;
        public string type;

        public TrackingEvent(int seqId, int[] contexts, string createdDate, string type)
        {
            this.seqId = seqId;
            // The array reference is stored, not copied, so later changes to the caller's array
            // show here too.
            this.contexts = contexts;
            this.createdDate = createdDate;
            this.type = type;
        }
    }
}
