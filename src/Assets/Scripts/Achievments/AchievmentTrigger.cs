using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public abstract class AchievmentTrigger
    {
        protected AchievmentTrigger(int defaultGoalValue)
        {
            GoalValue = defaultGoalValue;
        }

        public int AchievmentId { get; set; }

        public int GoalValue { get; set; }

        public abstract bool IsCompleted(NodeProfile profile);
    }
}
