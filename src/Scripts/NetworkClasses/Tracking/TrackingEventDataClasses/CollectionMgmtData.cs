/*
 * Payload naming one card and where it was handled from, both set through the constructor.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CollectionMgmtData : CustomTrackingEventData
    {
        public int CardId;
        public string From;

        public CollectionMgmtData(int CardId, string From)
        {
            this.CardId = CardId;
            this.From = From;
        }
    }
}
