/*
 * Snapshot payload of a card collection: distinct and total counts, counts per class, then counts
 * per rarity, with foiled copies counted apart from regular ones. Nothing here derives totals from
 * the parts; each count is set by the caller, so they agree only if the caller computes them that
 * way.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class CollectionStateData : CustomTrackingEventDataCommon
    {
        public int DistinctCardsNb { get; set; }
        public int TotalCardsNb { get; set; }
        public int NinjaCardsNb { get; set; }
        public int KnightCardNb { get; set; }
        public int HunterCardsNb { get; set; }
        public int WizardCardsNb { get; set; }
        public int SoldierCardsNb { get; set; }
        public int MechaCardsNb { get; set; }
        public int PirateCardsNb { get; set; }
        public int FighterCardsNb { get; set; }
        public int ScientistCardsNb { get; set; }
        public int FreeFoiledNb { get; set; }
        public int CommonFoiledNb { get; set; }
        public int SuperRareFoiledNb { get; set; }
        public int RareFoiledNb { get; set; }
        public int LegendaryFoiledNb { get; set; }
        public int FreeNb { get; set; }
        public int CommonNb { get; set; }
        public int SuperRareNb { get; set; }
        public int RareNb { get; set; }
        public int LegendaryNb { get; set; }
    }
}
