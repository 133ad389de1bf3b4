using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.Quests
{
    [Serializable]
    public class QuestParameters
    {
        public QuestParameters(int taskId)
        {
            TaskId = taskId;
            RewardList = new List<RewardParameters>();
        }

        public int TaskId { get; private set; }

        public CharacterClassType OpponentClass { get; set; }

        public List<RewardParameters> RewardList { get; private set; }

        public void AddReward(RewardParameters reward)
        {
            RewardList.Add(reward);
        }
    }
}
