// Backend stand-in (the game's backend, see stubs/Backend): the server's part of the profile tasks whose result the
// client reads back from the reloaded profile (quest and mission resets, craft and destroy, pack opening, mission,
// achievement and level rewards, season reset, the tutorial's XP), their plain effect done on the stored profile with
// the game's own classes and databases (the ones the boot flow loaded from the same data). Not the real server's rules.
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Achievments;
using Assets.Scripts.Crafting;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Quests;
using FullSerializer;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class ProfileTasks
    {
        private static readonly System.Random Random = new System.Random();

        // Registers the handlers of the task types whose result the client reads back from the reloaded profile.
        public static void Register(BackendServer backend)
        {
            HandleTask(backend, "ResetQuestTask", ResetQuests);
            HandleTask(backend, "ResetMissionTask", ResetMissions);
            HandleTask(backend, "CreateCardProfileTask", CreateCard);
            HandleTask(backend, "DestroyCardProfileTask", DestroyCard);
            HandleTask(backend, "OpenPackProfileTask", OpenPack);
            HandleTask(backend, "CollectMissionRewardProfileTask", CollectMissionReward);
            HandleTask(backend, "ClaimAchievmentRewardProfileTask", ClaimAchievmentReward);
            HandleTask(backend, "CollectLevelRewardProfileTask", CollectLevelReward);
            HandleTask(backend, "ResetSeasonProfileTask", ResetSeason);
            HandleTask(backend, "NotifyTutorialMissionEndProfileTask", EndTutorialMission);
        }

        // A task's effect on the secured data as NodeProfile reads it; its output (or null) is the task's result.
        private static void HandleTask(BackendServer backend, string taskType, Func<JObject, NodeProfileSecuredData, object> effect)
        {
            backend.SetTaskHandler(taskType, delegate (BackendTaskContext context)
            {
                NodeProfileSecuredData sec = Read<NodeProfileSecuredData>(context.Sec);
                object output = effect(context.Task, sec);
                foreach (JProperty field in ((JObject)Write(sec)).Properties())
                {
                    context.Sec[field.Name] = field.Value;
                }
                return output == null ? null : Write<object>(output);
            });
        }

        private static T Read<T>(JToken json)
        {
            T value = default(T);
            new fsSerializer().TryDeserialize(fsJsonParser.Parse(json.ToString()), ref value).AssertSuccess();
            return value;
        }

        private static JToken Write<T>(T value)
        {
            fsData data;
            new fsSerializer().TrySerialize(value, out data).AssertSuccess();
            return JToken.Parse(fsJsonPrinter.CompressedJson(data));
        }

        // The five days' quests, from the quest tasks in turn, each against a class drawn at random.
        private static object ResetQuests(JObject task, NodeProfileSecuredData sec)
        {
            List<TaskHolder> quests = Globals.TasksDatabase.Tasks.FindAll(delegate (TaskHolder t) { return t.TaskParameters.TaskType == TaskType.Quest; });
            sec.QuestsParametersList = new QuestsParametersList();
            for (int day = 0; day < 5; day++)
            {
                QuestParameters quest = new QuestParameters(quests[day % quests.Count].DatabaseId);
                quest.OpponentClass = Globals.CharacterClassesDatabase.GetRandomPlayableClass();
                foreach (TaskRewardParameterHolder holder in quests[day % quests.Count].RewardList)
                {
                    quest.AddReward(RewardManager.ComputeRewardParametersFromRewardHolder(holder, null));
                }
                sec.QuestsParametersList.Content.Add(quest);
            }
            sec.questDay = 0;
            return null;
        }

        // The next ordered mission, then the repeatable ones, five at most, for a day.
        private static object ResetMissions(JObject task, NodeProfileSecuredData sec)
        {
            List<TaskHolder> missions = Globals.TasksDatabase.Tasks.FindAll(delegate (TaskHolder t) { return t.TaskParameters.TaskType == TaskType.Mission && t.TaskParameters.OrderType == TaskOrderType.Repeatable; });
            TaskHolder ordered = Globals.TasksDatabase.Tasks.Find(delegate (TaskHolder t) { return t.TaskParameters.TaskType == TaskType.Mission && t.TaskParameters.OrderType == TaskOrderType.Ordered && t.TaskParameters.OrderValue > sec.orderedMissionIndex; });
            if (ordered != null)
            {
                missions.Insert(0, ordered);
            }
            sec.missionParameters = new MissionParametersList();
            foreach (TaskHolder mission in missions.GetRange(0, Math.Min(5, missions.Count)))
            {
                sec.missionParameters.Content.Add(new Mission(mission).MissionParameters);
            }
            sec.currentCompletedMissions = new bool[5];
            sec.missionTimestamp = NodeProfile.TicksToSeconds(DateTime.UtcNow.AddDays(1).Ticks);
            return null;
        }

        private static object CreateCard(JObject task, NodeProfileSecuredData sec)
        {
            bool foil = (bool)task["_isFoilCard"];
            CardHolder card = Globals.CardsDatabase.FindCard((int)task["_cardId"]);
            int cost = new Crafter(null).GetCraftCreationCost(card, foil);
            if (sec.craftCurrency < cost)
            {
                throw new BackendTaskException((long)NOSEC.INSUFFICIENT_CRAFT_CURRENCY, "Not enough craft currency.");
            }
            sec.craftCurrency -= cost;
            sec.cards.AddCard(card.DatabaseId, 1, CardsCollection.AlternateRarity(foil));
            AchievmentCounter crafts = sec.AchievmentCounters.Counters.Find(delegate (AchievmentCounter c) { return c.Type == AchievmentCounterType.CardCraft; });
            if (crafts == null)
            {
                crafts = new AchievmentCounter { Type = AchievmentCounterType.CardCraft };
                sec.AchievmentCounters.Counters.Add(crafts);
            }
            crafts.Count++;
            return null;
        }

        private static object DestroyCard(JObject task, NodeProfileSecuredData sec)
        {
            bool foil = (bool)task["_isFoilCard"];
            CardHolder card = Globals.CardsDatabase.FindCard((int)task["_cardId"]);
            if (!sec.cards.Contains(card.DatabaseId, CardsCollection.AlternateRarity(foil)))
            {
                throw new BackendTaskException((long)NOSEC.UNOWNED_CARD, "The card is not in the collection.");
            }
            sec.cards.RemoveCard(card.DatabaseId, 1, CardsCollection.AlternateRarity(foil));
            sec.craftCurrency += new Crafter(null).GetCraftDestructionReward(card, foil);
            return null;
        }

        private static object OpenPack(JObject task, NodeProfileSecuredData sec)
        {
            if (sec.boosterCount < 1)
            {
                throw new BackendTaskException((long)NOSEC.INSUFFICIENT_BOOSTER_COUNT, "No pack to open.");
            }
            sec.boosterCount--;
            sec.openedPackCount++;
            List<CardHolder> cards = Globals.CardsDatabase.Cards.FindAll(delegate (CardHolder c) { return c.IsOpenableInPack; });
            OpenPackResult result = new OpenPackResult();
            for (int i = 0; i < GlobalConstants.CardsPerPack; i++)
            {
                result.OpenedRegularCardsId.Add(cards[Random.Next(cards.Count)].DatabaseId);
                sec.cards.AddCard(result.OpenedRegularCardsId[i], 1);
            }
            return result;
        }

        private static object CollectMissionReward(JObject task, NodeProfileSecuredData sec)
        {
            int index = (int)task["_missionIndex"];
            if (sec.currentCompletedMissions[index])
            {
                throw new BackendTaskException((long)NOSEC.INVALID_REWARD_CLAIM, "The reward was already collected.");
            }
            MissionParameters mission = sec.missionParameters.Content[index];
            mission.SetCompletionCounter(mission.GoalValue);
            sec.currentCompletedMissions[index] = true;
            Grant(sec, new List<RewardParameters> { mission.Reward });
            return null;
        }

        private static object ClaimAchievmentReward(JObject task, NodeProfileSecuredData sec)
        {
            int id = (int)task["_achievmentId"];
            if (sec.CompletedAchievmentList.AchievmentIds.Contains(id))
            {
                throw new BackendTaskException((long)NOSEC.INVALID_REWARD_CLAIM, "The reward was already claimed.");
            }
            sec.CompletedAchievmentList.AchievmentIds.Add(id);
            Grant(sec, RewardManager.GetRewardListParametersFromHolderId(id));
            return new ClaimTaskRewardData { TaskId = id };
        }

        private static object CollectLevelReward(JObject task, NodeProfileSecuredData sec)
        {
            Grant(sec, RewardManager.GetRewardListParametersFromHolderId((int)task["_levelUpRewardId"]));
            return null;
        }

        // The rank of the season that ended is kept, the rewards of its tier given, and the rank starts again.
        private static object ResetSeason(JObject task, NodeProfileSecuredData sec)
        {
            SeasonResetData reset = new SeasonResetData();
            reset.PreviousSeasonRank = sec.rank;
            reset.PreviousSeasonStars = sec.stars;
            reset.PreviousSeasonPosition = sec.position;
            reset.PlayedPreviousSeason = sec.rank < 15 || sec.stars > 0;
            reset.NewSeasonRank = 15;
            reset.RewardsList = RewardManager.GetRewardListParametersFromHolderId(RewardManager.GetSeasonResetId(sec.rank));
            Grant(sec, reset.RewardsList);
            sec.previousSeason = new PreviousSeasonData(sec.rank, sec.stars, sec.position);
            sec.rank = reset.NewSeasonRank;
            sec.stars = 0;
            return reset;
        }

        private static object EndTutorialMission(JObject task, NodeProfileSecuredData sec)
        {
            PlayerXpAndLevelInfos xp = Read<PlayerXpAndLevelInfos>(task["_xpInfos"]);
            sec.level = xp.Level;
            sec.xpInLevel = xp.XpInLevel;
            sec.globalXp = xp.GlobalXp;
            return null;
        }

        private static void Grant(NodeProfileSecuredData sec, List<RewardParameters> rewards)
        {
            foreach (RewardParameters reward in rewards)
            {
                switch (reward.Type)
                {
                    case RewardType.GoldCoin:
                        sec.currency += reward.Amount;
                        break;
                    case RewardType.MoonSlime:
                        sec.craftCurrency += reward.Amount;
                        break;
                    case RewardType.Medal:
                        sec.medal += reward.Amount;
                        break;
                    case RewardType.CardPack:
                        sec.boosterCount += reward.Amount;
                        break;
                    case RewardType.Card:
                    case RewardType.FoilCard:
                    case RewardType.SeasonResetCard:
                        sec.cards.AddCard(reward.ValueId, reward.Amount, CardsCollection.AlternateRarity(reward.IsFoilCard));
                        break;
                }
            }
        }
    }
}
