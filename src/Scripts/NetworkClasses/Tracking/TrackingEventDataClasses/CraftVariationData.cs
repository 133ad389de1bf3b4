/*
 * Payload for a change in crafting currency, optionally tied to a crafted card. CardIdCrafted
 * starts at -1, so an event with no card set carries -1 rather than 0.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CraftVariationData : CustomTrackingEventDataCommonWithTime
    {
        public CraftVariationData()
        {
            CardIdCrafted = -1;
        }

        public int CraftBalance { get; set; }
        public int CraftVariation { get; set; }
        public int ChangeReason { get; set; }
        public int CardIdCrafted { get; set; }
        public int CardVersionCrafted { get; set; }
        public bool IsFoiled { get; set; }
    }
}
