using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class ConnectToFacebookTrigger : AchievmentTrigger
    {
        public ConnectToFacebookTrigger() : base(1)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            return profile.GetCountForAchievmentType(AchievmentCounterType.ConnectToFaceBook) >= GoalValue;
        }
    }
}
