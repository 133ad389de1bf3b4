using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class Complete500MissionsTrigger : AchievmentTrigger
    {
        public Complete500MissionsTrigger() : base(500)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            return profile.GetCountForAchievmentType(AchievmentCounterType.MissionCompleted) >= GoalValue;
        }
    }
}
