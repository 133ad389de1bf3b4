using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class ConnectToUplayTrigger : AchievmentTrigger
    {
        public ConnectToUplayTrigger() : base(1)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            return profile.GetCountForAchievmentType(AchievmentCounterType.ConnectToUplay) >= GoalValue;
        }
    }
}
