using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Achievments
{
    public class Have5Level50Heroes : AchievmentTrigger
    {
        private const int RequiredLevel = 50;

        public Have5Level50Heroes() : base(5)
        {
        }

        public override bool IsCompleted(NodeProfile profile)
        {
            int[] levels = profile.data.sec.level;
            int heroes = 0;
            for (int i = 0; i < levels.Length; i++)
            {
                if (GameTools.IsPlayableCharacterClassType((CharacterClassType)i) && levels[i] >= RequiredLevel)
                {
                    heroes++;
                }
            }
            return heroes >= GoalValue;
        }
    }
}
