/*
 * Holds a player profile as public fields: currencies, timestamps, cards and decks, rating,
 * ten-slot per-class arrays, missions, achievements, quests and tracking counters. The rating is
 * stored as an integer in thousandths (melo) and exposed through elo and the rounded ActualElo.
 * The UpdateTracking methods fold current profile values into TrackingCountersData as maxima, a
 * minimum or running totals, so they read whatever the profile fields hold at the moment they are
 * called.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    public class NodeProfileSecuredData
    {
        public NodeProfileSecuredData()
        {
            // Field initializers run before this body, so level already exists as a ten-slot array
            // here; every class starts at level 1.
            for (int i = 0; i < 10; i++)
            {
                level[i] = 1;
            }
        }
        public int stars;
        public int orderedMissionIndex;
        public int TotalMissionComplete;
        public int currency;
        public int openedPackCount;
        public int craftCurrency;
        public int medal;
        public int questTimestamp;
        public int questDay;
        public int missionTimestamp;
        public int vipTimestamp;
        public int boosterCount;
        public int lccCount;
        public bool hasConsumedStarterPack;
        public bool hasEarnedLastTutorialMissionReward;
        public CardsCollection cards = new CardsCollection();
        public List<DeckHolder> decks = new List<DeckHolder>();

        public PreviousSeasonData previousSeason = new PreviousSeasonData(-1, -1, -1);
        /// <summary>
        /// Rating in thousandths: 1500000 reads back as an elo of 1500.0.
        /// </summary>
        public int melo = 1500000;
        public double elo
        {
            get
            {
                return melo / 1000.0;
            }
            set
            {
                // Rounding to whole thousandths: setting 1523.4567 stores 1523457.
                melo = (int)System.Math.Round(value * 1000);
            }
        }
        public int ActualElo
        {
            get
            {
                // Example: melo 1523457 gives elo 1523.457 and ActualElo 1523; setting ActualElo
                // to 1600 stores melo 1600000.
                return (int)Math.Round(elo);
            }
            set
            {
                elo = value;
            }
        }
        public int rank = 15;
        public int position = 999999999;

        public int[] globalXp = new int[10];
        public int[] level = new int[10];
        public int[] xpInLevel = new int[10];
        public GameResult lastGameResult = GameResult.NeverPlayed;

        public MissionParametersList missionParameters = new MissionParametersList();
        public bool[] currentCompletedMissions = new bool[5];
        public AchievmentList CompletedAchievmentList = new AchievmentList();


        public AchievmentCounters AchievmentCounters = new AchievmentCounters();

        public QuestsParametersList QuestsParametersList = new QuestsParametersList();


        public TrackingCounterSecuredData TrackingCountersData = new TrackingCounterSecuredData();

        public int questTimezone = -1;
        public int missionTimezone = -1;

        public int[] winCount = new int[10];
        public bool[] unlockedCharacters = new bool[10];
        public bool[] successfulTutorialMissions = new bool[3];

        public void UpdateTrackingCurrency(int coins)
        {
            // Only a positive gain is tracked. MaxCoins compares against the current balance, so a
            // gain already added to currency is included in the maximum.
            if (coins > 0)
            {
                TrackingCountersData.MaxCoins = this.currency > this.TrackingCountersData.MaxCoins ? this.currency
                    : this.TrackingCountersData.MaxCoins;
                TrackingCountersData.TotalCoins += coins;
            }
        }

        public void UpdateTrackingCraftCurrency(int moonslime)
        {
            // No sign check here, so a negative amount lowers the running total.
            TrackingCountersData.TotalCraftCurrency += moonslime;
        }

        public void UpdateTrackingRank()
        {
            // Keeps the smaller value, so a lower rank counts as the better one: current rank 12
            // against a stored 15 stores 12.
            TrackingCountersData.MaxRank = this.rank < this.TrackingCountersData.MaxRank
                ? this.rank : this.TrackingCountersData.MaxRank;
        }

        public void UpdateTrackingElo()
        {
            // Compares the rounded rating, so melo 1523457 competes as 1523.
            TrackingCountersData.MaxElo = this.ActualElo > this.TrackingCountersData.MaxElo
                ? this.ActualElo : this.TrackingCountersData.MaxElo;
        }
    }
}
