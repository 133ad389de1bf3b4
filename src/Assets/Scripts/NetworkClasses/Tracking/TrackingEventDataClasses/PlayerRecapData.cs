/*
 * Recap payload snapshotting a player's account: currencies, crafting, game counts per mode, rank
 * and Elo, quests and one level per class. TotalLevel is not kept in step on its own;
 * UpdateTotalLevel must run after the class levels are set. FirstConnection is text, written
 * through the set-only FirstConnectionString.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
    public class PlayerRecapData : CustomTrackingEventDataCommonWithTime
    {
        public string Device { get; set; }
        public string FirstConnection { get; set; }
        public int MaxCoins { get; set; }
        public int CurrentCoins { get; set; }
        public int TotalCoins { get; set; }
        public int PacksBought { get; set; }
        public int FoiledNb { get; set; }
        public int FoiledCraft { get; set; }
        public int CommonCrafted { get; set; }
        public int RareCrafted { get; set; }
        public int SuperRareCrafted { get; set; }
        public int LegendaryCrafted { get; set; }
        public int CurrentCraftCurrency { get; set; }
        public int TotalCraftCurrency { get; set; }
        public int UnrankedGamesNb { get; set; }
        public int UnrankedVictoriesNb { get; set; }
        public int RankedGamesNb { get; set; }
        public int RankedVictoriesNb { get; set; }
        public int SoloGamesNb { get; set; }
        public int SoloVictoriesNb { get; set; }
        public int CurrentRank { get; set; }
        public int MaxRank { get; set; }
        public int CurrentElo { get; set; }
        public int MaxElo { get; set; }
        public int CostumeOwned { get; set; }
        public int TotNbDailyQuest { get; set; }
        public int TotNbWeeklyQuest { get; set; }
        public int TotalLevel { get; set; }
        public int FighterLvl { get; set; }
        public int HunterLvl { get; set; }
        public int KnightLvl { get; set; }
        public int MechaLvl { get; set; }
        public int NinjaLvl { get; set; }
        public int PirateLvl { get; set; }
        public int ScientistLvl { get; set; }
        public int SoldierLvl { get; set; }
        public int WizardLvl { get; set; }

        /// <summary>
        /// Set-only: assigning a DateTime stores it as text in FirstConnection, and there is
        /// nothing to read back. The T and Z are copied as literal characters and no time zone
        /// conversion happens, so the text shows the value's own clock.
        /// </summary>
        public DateTime FirstConnectionString
        {
            set
            {
                FirstConnection = value.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
        }

        /// <summary>
        /// Adds the nine class levels into TotalLevel; for example, nine levels of 3 give 27. Call
        /// it again after any level changes, or TotalLevel keeps the older sum.
        /// </summary>
        public void UpdateTotalLevel()
        {
            TotalLevel = FighterLvl + HunterLvl + KnightLvl + MechaLvl + NinjaLvl + PirateLvl + ScientistLvl + SoldierLvl + WizardLvl;
        }
    }
}
