using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class Have1FriendTrigger : AchievmentTrigger
    {
        public Have1FriendTrigger() : base(1)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            return profile.GetCountForAchievmentType(AchievmentCounterType.Friends) >= GoalValue;
        }
    }
}
