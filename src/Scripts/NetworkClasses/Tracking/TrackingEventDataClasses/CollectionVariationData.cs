/*
 * Payload for a change in owned copies of one card version, with the reason given as text.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CollectionVariationData : CustomTrackingEventDataCommon
    {
        public int CardId { get; set; }
        public int CardVersion { get; set; }
        public int CardNb { get; set; }
        public string ChangeReason { get; set; }
    }
}
