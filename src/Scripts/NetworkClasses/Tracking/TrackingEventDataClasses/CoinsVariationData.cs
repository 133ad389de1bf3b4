/*
 * Payload for a change in a player's coins: the new balance, the change, and a reason code with
 * its id. HoustonId starts as "NA", so an event left unset still carries that text.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CoinsVariationData : CustomTrackingEventDataCommonWithTime
    {
        public CoinsVariationData()
        {
            HoustonId = "NA";
        }

        public int CoinsBalance { get; set; }
        public int CoinsVariation { get; set; }
        public string HoustonId { get; set; }
        public int ChangeReason { get; set; }
        public string ChangeReasonId { get; set; }
    }
}
