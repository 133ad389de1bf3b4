using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class CraftFirstCardTrigger : AchievmentTrigger
    {
        public CraftFirstCardTrigger() : base(1)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            return profile.GetCountForAchievmentType(AchievmentCounterType.CardCraft) >= GoalValue;
        }
    }
}
