using System;
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    public class TrackingCounterSecuredData
    {
        public int MaxCoins;
        public int TotalCoins;
        public int TotalCraftCurrency;
        public int MaxRank = 15;
        public int MaxElo = 1500;
        public List<TrackingCounterMissionHolder> Missions = new List<TrackingCounterMissionHolder>();
        public List<TrackingCounterDeckHolder> Decks = new List<TrackingCounterDeckHolder>();

        public static TrackingCounterSecuredData SecureData
        {
            get
            {
                ProfileSession session = Menu.ClientProfileSession;
                if (session != null && session.Profile != null && session.Profile.data != null && session.Profile.data.sec != null)
                {
                    return session.Profile.data.sec.TrackingCountersData;
                }
                return new TrackingCounterSecuredData();
            }
        }

        public int GetMissionCompletionDurationFor(int missionId)
        {
            TrackingCounterMissionHolder mission = Missions.Find(delegate(TrackingCounterMissionHolder holder) { return holder.Id == missionId; });
            if (mission == null)
            {
                return 0;
            }
            return (int)(DateTime.UtcNow - mission.DateAdded).TotalHours;
        }
    }
}
