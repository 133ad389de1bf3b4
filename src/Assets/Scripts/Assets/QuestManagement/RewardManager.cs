using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts
{
    public static class RewardManager
    {
        private static System.Random _random = new System.Random();

        public static TaskRewardParameterHolder GetRandomWeightReward(List<TaskRewardParameterHolder> rewardList)
        {
            if (rewardList == null || rewardList.Count == 0)
            {
                return null;
            }

            int totalWeight = 0;
            foreach (TaskRewardParameterHolder reward in rewardList)
            {
                totalWeight += Math.Max(0, reward.Randomness);
            }

            if (totalWeight == 0)
            {
                return rewardList[_random.Next(0, rewardList.Count)];
            }

            int roll = _random.Next(0, totalWeight);
            foreach (TaskRewardParameterHolder reward in rewardList)
            {
                roll -= Math.Max(0, reward.Randomness);
                if (roll < 0)
                {
                    return reward;
                }
            }
            return rewardList[rewardList.Count - 1];
        }

        public static RewardParameters ComputeRewardParametersFromRewardHolder(TaskRewardParameterHolder rewardHolder, System.Random randomSeed)
        {
            if (rewardHolder == null)
            {
                return null;
            }

            if (randomSeed == null)
            {
                randomSeed = _random;
            }

            RewardParameters reward = new RewardParameters(rewardHolder.RewardType, rewardHolder.IsInGiftBox, rewardHolder.IsVipReward);
            switch (rewardHolder.RewardType)
            {
                case RewardType.Card:
                case RewardType.FoilCard:
                case RewardType.SeasonResetCard:
                    reward.SetRewardCard(rewardHolder, randomSeed);
                    break;
                case RewardType.CardPack:
                case RewardType.Costume:
                case RewardType.Fury:
                    reward.SetRewardValueId(rewardHolder.ValueId);
                    break;
            }
            reward.ComputeAmount(rewardHolder, randomSeed);
            return reward;
        }

        public static List<RewardParameters> GetRewardListParametersFromHolderId(int taskId)
        {
            List<RewardParameters> rewards = new List<RewardParameters>();
            TaskHolder task = Globals.TasksDatabase.FindTask(taskId);
            if (task == null || task.RewardList == null)
            {
                return rewards;
            }

            System.Random randomSeed = new System.Random(taskId);
            foreach (TaskRewardParameterHolder rewardHolder in task.RewardList)
            {
                rewards.Add(ComputeRewardParametersFromRewardHolder(rewardHolder, randomSeed));
            }
            return rewards;
        }

        public static int GetRewardId(TaskType taskType, GameResultInfos result, CharacterClassType playerClass)
        {
            int classIndex = (int)playerClass;
            int levelBefore = result.BeforeGameXpInfos.Level[classIndex];
            int levelAfter = result.AfterGameXpInfos.Level[classIndex];
            if (levelAfter <= levelBefore)
            {
                return -1;
            }

            TaskHolder task = Globals.TasksDatabase.Tasks.Find(delegate(TaskHolder t)
            {
                return t.TaskParameters.TaskType == taskType &&
                       t.Prerequisites != null &&
                       t.Prerequisites.Type == PrerequisiteType.CharacterLevel &&
                       t.Prerequisites.Value == levelAfter &&
                       (t.Prerequisites.ClassType == playerClass || t.Prerequisites.ClassType == CharacterClassType.Any || t.Prerequisites.ClassType == CharacterClassType.None);
            });
            return task != null ? task.DatabaseId : -1;
        }

        public static int GetSeasonResetId(int rank)
        {
            TaskHolder bestTask = null;
            foreach (TaskHolder task in Globals.TasksDatabase.Tasks)
            {
                if (task.TaskParameters.TaskType != TaskType.SeasonReset || task.Prerequisites == null)
                {
                    continue;
                }
                int threshold = task.Prerequisites.Value;
                if (threshold < rank)
                {
                    continue;
                }
                if (bestTask == null || threshold < bestTask.Prerequisites.Value)
                {
                    bestTask = task;
                }
            }
            return bestTask != null ? bestTask.DatabaseId : -1;
        }

        public static int GetIconIndex(RewardType rewardType)
        {
            return (int)rewardType;
        }
    }
}
