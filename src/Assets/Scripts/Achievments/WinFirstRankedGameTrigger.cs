using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class WinFirstRankedGameTrigger : AchievmentTrigger
    {
        private const int InitialRank = 15;

        public WinFirstRankedGameTrigger() : base(1)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            NodeProfileSecuredData sec = profile.data.sec;
            return sec.stars >= GoalValue || sec.rank < InitialRank || sec.TrackingCountersData.MaxRank < InitialRank;
        }
    }
}
