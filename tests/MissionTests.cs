using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Achievments;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Quests;
using Backend;
using FullSerializer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 13 (missions, quests, achievements, rewards, season reset) and the XP part of 18. The backend stand-in
    // computes no rules: where the real backend would generate or validate, a task handler of the test does it.
    public class MissionTests : GameTest
    {
        private static readonly string[] HandledTasks =
        {
            "ResetQuestTask", "ResetMissionTask", "CollectMissionRewardProfileTask", "CreateCardProfileTask",
            "ClaimAchievmentRewardProfileTask", "ResetSeasonProfileTask"
        };

        // The backend is shared by all test classes: the task handlers set here are taken off again.
        public override void Dispose()
        {
            foreach (string task in HandledTasks)
            {
                Backend.SetTaskHandler(task, null);
            }
            base.Dispose();
        }

        // After a won solo match, the WinGame mission (task 2) is complete and its reward is claimed; the PlayGame
        // mission (task 5, Knight only) does not advance for a non-Knight player.
        [Fact]
        public void SoloMatchWinCompletesMissionWhoseRewardIsCollected()
        {
            RunBootFlow();
            string missions = ToJson(GenerateMissions(2, 5));
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), missions);
            JObject collectTask = null;
            Backend.SetTaskHandler("CollectMissionRewardProfileTask", delegate (BackendTaskContext c)
            {
                collectTask = c.Task;
                int index = (int)c.Task["_missionIndex"];
                JObject mission = (JObject)c.Sec["missionParameters"]["Content"][index];
                mission["CompletionCounter"] = mission["GoalValue"];
                c.Sec["currentCompletedMissions"][index] = true;
                JObject cards = c.Sec["cards"] as JObject ?? new JObject(new JProperty("_cards", new JArray()));
                ((JArray)cards["_cards"]).Add(new JObject(new JProperty("_cardId", c.Task["_reward"]["ValueId"]), new JProperty("_rarity", "Regular"), new JProperty("_count", 1)));
                c.Sec["cards"] = cards;
                return null;
            });
            Login();

            MissionManager manager = Menu.MissionManager;
            Mission win = manager.GetMissionByTaskId(2);
            Mission knightGames = manager.GetMissionByTaskId(5);
            Assert.NotNull(win);
            Assert.NotNull(knightGames);
            List<MissionCompletedArgs> completed = new List<MissionCompletedArgs>();
            manager.RegisterMissionCompleteHandler(delegate (object s, MissionCompletedArgs e) { completed.Add(e); });

            WinSoloMatch(CharacterClassType.Wizard, CharacterClassType.Knight);

            Assert.True(win.IsComplete);
            Assert.Equal(0, knightGames.CompletionCounter);
            Assert.Equal(2, Assert.Single(completed).MissionId);
            Assert.Equal(ActorType.Player1, completed[0].Actor);
            Assert.True(manager.HasUnclaimedCompletedMission());

            int index = Menu.ClientProfileSession.MissionParameters.Content.FindIndex(p => p.Id == 2);
            RewardParameters reward = win.MissionParameters.Reward;
            NodeProfileEventArgs collected = Request(new CollectMissionRewardProfileCommand { MissionIndex = index, Reward = reward });
            Assert.True(collected.success, collected.errorMessage);
            Assert.Equal(index, (int)collectTask["_missionIndex"]);
            Assert.True(Menu.ClientProfileSession.CurrentCompletedMissions[index]);
            Assert.False(manager.HasUnclaimedCompletedMission());
            Assert.True(Menu.ClientProfileSession.Profile.CardsCollection.Contains(reward.ValueId));
        }

        // A quest served by the profile gives its opponent and reward list; once won, GetRewardList gives the same.
        [Fact]
        public void QuestFromProfileGivesItsRewardList()
        {
            RunBootFlow();
            QuestsParametersList quests = GenerateQuests(6);
            quests.LastWonQuest = 6;
            ServeQuestsAndMissions(ToJson(quests), ToJson(GenerateMissions(1)));
            Login();

            Quest quest = Menu.QuestManager.GetQuestIndex(Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays + 1);
            Assert.Equal(6, quest.Param.TaskId);
            Assert.Equal(CharacterClassType.Ninja, quest.Param.OpponentClass);
            RewardParameters reward = Assert.Single(quest.Param.RewardList);
            Assert.Equal(RewardType.GoldCoin, reward.Type);
            Assert.Equal(100, reward.Amount);
            Assert.Equal(6, Menu.QuestManager.GetCurrentQuestId());
            Assert.Equal(6, Menu.QuestManager.GetLastWonQuestId());
            Assert.Equal(100, Assert.Single(Menu.QuestManager.GetRewardList()).Amount);
        }

        // Crafting a first card raises the craft counter (the backend's part); the reload raises the CraftFirstCard
        // achievement (task 7) once, and its reward is claimed as the menu claims it.
        [Fact]
        public void CraftCounterReachingGoalRaisesAchievmentWhoseRewardIsClaimed()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(1)));
            Backend.SetTaskHandler("CreateCardProfileTask", delegate (BackendTaskContext c)
            {
                c.Sec["AchievmentCounters"] = JObject.Parse("{\"Counters\":[{\"Type\":\"CardCraft\",\"Count\":1}]}");
                return null;
            });
            Backend.SetTaskHandler("ClaimAchievmentRewardProfileTask", delegate (BackendTaskContext c)
            {
                c.Sec["CompletedAchievmentList"] = new JObject(new JProperty("AchievmentIds", new JArray(c.Task["_achievmentId"])));
                return JObject.Parse("{\"$type\":\"Assets.Scripts.ClaimTaskRewardData\",\"TaskId\":" + c.Task["_achievmentId"] + "}");
            });
            Login();
            List<int> raised = new List<int>();
            Menu.AchievmentManager.RegisterAchievmentCompleteHandler(delegate (object s, AchievmentCompletedArgs e) { raised.Add(e.AchievmentId); });
            Assert.Empty(raised);

            Assert.True(Request(new CreateCardProfileCommand { CardId = Globals.CardsDatabase.Cards[0].DatabaseId }).success);
            Assert.Equal(7, Assert.Single(raised));

            NodeProfileEventArgs claimed = Request(new ClaimAchievmentRewardProfileCommand { AchievmentId = raised[0] });
            Assert.True(claimed.success, claimed.errorMessage);
            ClaimTaskRewardData data = (ClaimTaskRewardData)((ProfileTaskCompleteEventArgs)claimed).output.data;
            RewardParameters reward = Assert.Single(RewardManager.GetRewardListParametersFromHolderId(data.TaskId));
            Assert.Equal(RewardType.MoonSlime, reward.Type);
            Assert.Equal(50, reward.Amount);
            Assert.True(Menu.ClientProfileSession.Profile.IsAchievementComplete(7));
            Assert.Single(raised);
        }

        // A random card reward of a holder (task 2: a common card of the Hero set) gives such a card, the same one
        // for the same seed.
        [Fact]
        public void RewardRolledFromHolderGivesCardOfSetAndRarityForSeed()
        {
            RunBootFlow();
            TaskRewardParameterHolder holder = Globals.TasksDatabase.FindTask(2).RewardList[0];

            RewardParameters first = RewardManager.ComputeRewardParametersFromRewardHolder(holder, new System.Random(12));
            RewardParameters again = RewardManager.ComputeRewardParametersFromRewardHolder(holder, new System.Random(12));

            Assert.Equal(RewardType.Card, first.Type);
            Assert.Equal(1, first.Amount);
            CardHolder card = Globals.CardsDatabase.FindCard(first.ValueId);
            Assert.Equal(CardSet.Hero, card.CardSet);
            Assert.Equal(CardRarity.Common, card.Rarity);
            Assert.Equal(first.ValueId, again.ValueId);
        }

        // A new season: the load asks for a season reset, whose answer (the backend's rewards) reaches the
        // SeasonReset event; the reward task of the previous rank (8: the rank-10 tier, task 15) gives its rewards.
        [Fact]
        public void SeasonResetGivesRewardsOfPreviousRankTier()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(1)));
            Login();
            string rewards = ToJson(RewardManager.GetRewardListParametersFromHolderId(RewardManager.GetSeasonResetId(8)));
            // The backend's part of a season reset: the previous season's rank kept, the rewards of its tier, and the
            // profile taken into the new season (the stand-in's season goes back to the profile's).
            Backend.SetTaskHandler("ResetSeasonProfileTask", delegate (BackendTaskContext c)
            {
                c.Sec["previousSeason"] = JObject.Parse("{\"rank\":8,\"stars\":2,\"position\":40}");
                c.Sec["rank"] = 15;
                Backend.CurrentSeason = 1;
                return JObject.Parse("{\"$type\":\"Assets.Scripts.SeasonResetData\",\"PreviousSeasonRank\":8,\"PreviousSeasonStars\":2,\"PlayedPreviousSeason\":true,\"NewSeasonRank\":15,\"RewardsList\":" + rewards + "}");
            });
            SeasonResetData reset = null;
            Menu.ClientProfileSession.SeasonReset += delegate (object s, NodeProfileEventArgs e) { reset = e as SeasonResetData; };
            Backend.CurrentSeason = 2;
            try
            {
                Assert.True(Request(new LoadProfileCommand()).success);
            }
            finally
            {
                Backend.CurrentSeason = 1;
            }

            Assert.NotNull(reset);
            Assert.Equal(8, reset.PreviousSeasonRank);
            Assert.Equal(8, Menu.ClientProfileSession.LastSeasonRank);
            int taskId = RewardManager.GetSeasonResetId(Menu.ClientProfileSession.LastSeasonRank);
            Assert.Equal(15, taskId);
            Assert.Equal(2, reset.RewardsList.Count);
            CardHolder card = Globals.CardsDatabase.FindCard(reset.RewardsList[0].ValueId);
            Assert.Equal(RewardType.SeasonResetCard, reset.RewardsList[0].Type);
            Assert.Equal(CardRarity.Rare, card.Rarity);
            Assert.Equal(RewardType.GoldCoin, reset.RewardsList[1].Type);
            Assert.Equal(200, reset.RewardsList[1].Amount);
        }

        // The first tutorial game won: GameEndProcessor computes the XP of the player's class (45 - the loser's
        // life, +20 at level 1), levels up past Globals.XpNeedToLevelUp, collects the level-2 reward (task 9) and
        // sends the new XP with the tutorial end.
        [Fact]
        public void TutorialWinGivesXpLevelUpAndItsReward()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(1)));
            Login();
            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.InitializeGameBasedOnExecMode();
            Menu.OnGameMapLoaded();
            GameSession client = Menu.ClientGameSession;
            NetworkGatewayManager.Default.Send(new NotifyClientIsReadyCommand { Sender = client.Owner, Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return client.CurrentGameState == GameState.GameStarted; }), "the tutorial did not start");
            int ninja = (int)CharacterClassType.Ninja;
            int botLife = Menu.EmulatedServerSession.GetCharacterLife(Menu.GetAiPlayer());
            int xpBefore = Menu.GetXpInLevelOfClass(CharacterClassType.Ninja);
            Assert.Equal(1, Menu.GetLevelOfClass(CharacterClassType.Ninja));
            GameEndedArgs ended = null;
            client.GameEnded += delegate (object s, GameEndedArgs e) { ended = e; };
            NetworkGatewayManager.Default.Send(new ConcedeCommand { Sender = Menu.GetAiPlayer(), Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return ended != null && Backend.ReceivedTasks.Exists(t => t.TaskType.EndsWith("NotifyTutorialMissionEndProfileTask")); }), "the tutorial end was not sent");

            int xp = xpBefore + 45 - botLife + 20 - Globals.XpNeedToLevelUp(1);
            Assert.Equal(GameResult.Win, ended.GameResultInfos.Result);
            Assert.Equal(2, ended.GameResultInfos.AfterGameXpInfos.Level[ninja]);
            Assert.Equal(xp, ended.GameResultInfos.AfterGameXpInfos.XpInLevel[ninja]);
            Assert.Equal(9, ended.GameResultInfos.LevelUpRewardId);
            JObject levelReward = JObject.Parse(Backend.ReceivedTasks.Last(t => t.TaskType.EndsWith("CollectLevelRewardProfileTask")).Json);
            Assert.Equal(9, (int)levelReward["_levelUpRewardId"]);
            JObject tutorialEnd = JObject.Parse(Backend.ReceivedTasks.Last(t => t.TaskType.EndsWith("NotifyTutorialMissionEndProfileTask")).Json);
            Assert.Equal(2, (int)tutorialEnd["_xpInfos"]["_level"][ninja]);
            Assert.Equal(xp, (int)tutorialEnd["_xpInfos"]["_xpInLevel"][ninja]);
        }

        // Mission rules over two matches with the manager made at login: a mission against a given opponent class
        // (task 17: win against a Ninja) is generated with that class, does not advance when a Knight is beaten, and
        // completes, raising MissionCompleted once, when a Ninja is beaten in the next match.
        [Fact]
        public void MissionAgainstNinjaCompletesOnceWhenANinjaIsBeaten()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(17)));
            Login();
            Mission againstNinja = Menu.MissionManager.GetMissionByTaskId(17);
            Assert.Equal(CharacterClassType.Ninja, Assert.Single(againstNinja.MissionParameters.RequiredOpponentTypes.Types));
            List<MissionCompletedArgs> completed = new List<MissionCompletedArgs>();
            Menu.MissionManager.RegisterMissionCompleteHandler(delegate (object s, MissionCompletedArgs e) { completed.Add(e); });

            WinSoloMatch(CharacterClassType.Wizard, CharacterClassType.Knight);
            Assert.Equal(0, againstNinja.CompletionCounter);
            WinSoloMatch(CharacterClassType.Wizard, CharacterClassType.Ninja);

            Assert.True(againstNinja.IsComplete);
            Assert.Equal(17, Assert.Single(completed).MissionId);
        }

        // Mission rules, in the match: a card the player plays advances the PlayCards mission (task 1); the bot's
        // cards, played in its turn, do not.
        [Fact]
        public void PlayerCardPlayedAdvancesPlayCardsMissionAndBotCardsDoNot()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(1)));
            Login();
            Mission playCards = Menu.MissionManager.GetMissionByTaskId(1);
            GameSession client = StartSoloMatch(CharacterClassType.Wizard, CharacterClassType.Knight);
            bool turnBegan = false;
            int botCardsPlayed = 0;
            client.PlayerTurnBegan += delegate { turnBegan = true; };
            client.RegisterCardPlayedHandler(delegate (object s, CardPlayedArgs e) { if (e.EventActor == ActorType.Player2) botCardsPlayed++; });
            Func<bool> playerTurn = delegate
            {
                if (turnBegan)
                {
                    turnBegan = false;
                    NetworkGatewayManager.Default.Send(new NotifyClientIsReadyCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
                }
                return client.ActivePlayer == ActorType.Player1 && Menu.EmulatedServerSession.CurrentGameState == GameState.GameStarted;
            };
            NetworkGatewayManager.Default.Send(new MulliganCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, RerolledCardsId = new List<int>() });
            Assert.True(StepUntil(playerTurn), "the player's turn never came");

            Card card = client.GetPlayableCards(ActorType.Player1).OrderBy(c => client.GetCardCost(c)).First();
            NetworkGatewayManager.Default.Send(new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, CardId = card.SessionId });
            Assert.Equal(1, playCards.CompletionCounter);

            NetworkGatewayManager.Default.Send(new EndTurnCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.True(StepUntil(playerTurn), "the bot did not give the turn back");
            Assert.True(botCardsPlayed > 0, "the bot played no card");
            Assert.Equal(1, playCards.CompletionCounter);
        }

        // Error path of the claims: the backend refuses a mission reward (the mission is not complete on its side)
        // and an achievement reward; each command reports the backend's error and the profile keeps both unclaimed.
        [Fact]
        public void RefusedRewardClaimsReportTheErrorAndLeaveRewardsUnclaimed()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(2)));
            Backend.SetTaskHandler("CollectMissionRewardProfileTask", delegate (BackendTaskContext c)
            {
                throw new BackendTaskException(ErrorCodes.INVALID_PARAM, "The mission is not complete.");
            });
            Backend.SetTaskHandler("ClaimAchievmentRewardProfileTask", delegate (BackendTaskContext c)
            {
                throw new BackendTaskException(ErrorCodes.INVALID_PARAM, "The achievement is not complete.");
            });
            Login();
            Mission win = Menu.MissionManager.GetMissionAtIndex(0);
            int currency = Menu.ClientProfileSession.Currency;

            NodeProfileEventArgs mission = Request(new CollectMissionRewardProfileCommand { MissionIndex = 0, Reward = win.MissionParameters.Reward });
            NodeProfileEventArgs achievment = Request(new ClaimAchievmentRewardProfileCommand { AchievmentId = 7 });

            Assert.False(mission.success);
            Assert.Equal(ErrorCodes.INVALID_PARAM, (long)mission.errorCode);
            Assert.False(achievment.success);
            Assert.Equal(ErrorCodes.INVALID_PARAM, (long)achievment.errorCode);
            Assert.False(Menu.ClientProfileSession.CurrentCompletedMissions[0]);
            Assert.False(Menu.ClientProfileSession.Profile.IsAchievementComplete(7));
            Assert.Equal(currency, Menu.ClientProfileSession.Currency);
            NodeProfileEventArgs next = Request(new LoadProfileCommand());
            Assert.True(next.success, "the session is stuck after a refused claim: " + next.errorMessage);
        }

        // Achievement rules: connecting Facebook on a profile that never counted it (no counter yet) asks the
        // backend to count it, as the ConnectToFacebook achievement needs.
        [Fact]
        public void FacebookConnectionOnProfileWithoutCounterIsCounted()
        {
            RunBootFlow();
            ServeQuestsAndMissions(ToJson(GenerateQuests(6)), ToJson(GenerateMissions(1)));
            Login();
            Assert.Equal(-1, Menu.ClientProfileSession.Profile.GetCountForAchievmentType(AchievmentCounterType.ConnectToFaceBook));
            SocialUI socialUi = new GameObject("SocialUI").AddComponent<SocialUI>();
            Menu.AchievmentManager.RegisterForSocialEvents(socialUi);

            socialUi.FacebookConnectionChangedState(true);

            Assert.True(StepUntil(delegate { return Backend.ReceivedTasks.Exists(t => t.TaskType.EndsWith("UpdateFacebookConnectCountProfileTask")); }), "the Facebook connection was not counted");
        }

        // === helpers ===

        // Logs in as the login panel does, then creates the managers as MenuUIManager.LoginCompletedHandler does.
        private static void Login()
        {
            string mail = "m" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.local";
            Backend.AddAccount(mail, "pw");
            NodeProfileEventArgs result = Request(new LoginProfileCommand { MailAddress = mail, Password = "pw" });
            Assert.True(result.success, result.errorCode + " " + result.errorMessage);
            Menu.InitializeMissionManager();
            Menu.InitializeQuestManager();
            Menu.InitializeAchievmentManager();
        }

        private static NodeProfileEventArgs Request(ProfileCommand command)
        {
            NodeProfileEventArgs result = null;
            Menu.ClientProfileSession.RequestProfileCommand(command, delegate (object s, NodeProfileEventArgs e) { result = e; });
            Assert.True(StepUntil(delegate { return result != null; }), command.GetType().Name + " got no answer");
            return result;
        }

        // A solo match won by the bot's concession.
        private static void WinSoloMatch(CharacterClassType playerClass, CharacterClassType botClass)
        {
            GameSession client = StartSoloMatch(playerClass, botClass);
            GameEndedArgs ended = null;
            client.GameEnded += delegate (object s, GameEndedArgs e) { ended = e; };
            NetworkGatewayManager.Default.Send(new ConcedeCommand { Sender = Menu.GetAiPlayer(), Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return ended != null; }), "the match did not end");
            Assert.Equal(GameResult.Win, ended.GameResultInfos.Result);
        }

        // A solo match against the bot in local, started as the play-mode screens start it.
        private static GameSession StartSoloMatch(CharacterClassType playerClass, CharacterClassType botClass)
        {
            Config.getCurrent().debugSoloInLocal = true;
            DeckHolder deck = Menu.ClientProfileSession.DecksCollection.First(d => d.Class == playerClass);
            Menu.SetExecMode(ExecMode.Solo);
            Menu.SetGameMode(GameMode.BasicPractice);
            DeckManager.Default.SetSelectedDeck(deck);
            DeckManager.Default.SetSelectedAiDeck(botClass);
            Menu.InitializeGameBasedOnExecMode();
            NetworkGatewayManager.Default.Send(new SelectDeckCommand { Sender = Menu.DetermineHostedPlayer(), Receiver = ActorType.Server, DeckId = DeckManager.Default.LocalPlayerDeck.Id });
            Menu.SetBotCharacterClass(botClass);
            NetworkGatewayManager.Default.Send(new SelectDeckCommand { Sender = Menu.GetAiPlayer(), Receiver = ActorType.Server, DeckId = DeckManager.Default.AiDeck.Id });
            Menu.OnGameMapLoaded();
            GameSession client = Menu.ClientGameSession;
            int fury = Globals.CharacterClassesDatabase.GetCharacterClass(playerClass).GetFuryCardIndex(0);
            NetworkGatewayManager.Default.Send(new SelectFuryCommand { Sender = Menu.DetermineHostedPlayer(), Receiver = ActorType.Server, FuryCardIndex = fury });
            NetworkGatewayManager.Default.Send(new NotifyClientIsReadyCommand { Sender = client.Owner, Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return client.CurrentGameState == GameState.WaitingForMulligan || client.CurrentGameState == GameState.GameStarted; }), "the match did not start");
            return client;
        }

        // A login through the menu's login panel (the panel and reward module of the menu bundle, set up as the menu's
        // InitLoginPanel and InitRewardModule do): an achievement completed afterwards (the first craft) is claimed by
        // the menu at once and its reward shown.
        [Fact]
        public void AnAchievmentCompletedAfterAMenuLoginIsClaimedAndItsRewardShown()
        {
            RunBootFlow();
            Backend.SetTaskHandler("CreateCardProfileTask", delegate (BackendTaskContext c)
            {
                c.Sec["AchievmentCounters"] = JObject.Parse("{\"Counters\":[{\"Type\":\"CardCraft\",\"Count\":1}]}");
                return null;
            });
            Backend.SetTaskHandler("ClaimAchievmentRewardProfileTask", delegate (BackendTaskContext c)
            {
                return JObject.Parse("{\"$type\":\"Assets.Scripts.ClaimTaskRewardData\",\"TaskId\":" + c.Task["_achievmentId"] + "}");
            });
            // the login panel calls MsdkHandler: the build's MSDK settings, until the start's own carry keys (issue 14)
            MsdkSettings settings = ScriptableObject.CreateInstance<MsdkSettings>();
            settings.MsdkSqliteKey = "local";
            settings.AndroidPublicKey = "local";
            EngineLoop.RegisterResource("MsdkSettings", settings);
            AssetBundle prefabs = AssetBundle.LoadFromFile(System.IO.Path.Combine(Assets.Scripts.Mono.AssetsLoading.AssetLoadingUtilities.GetPatchDirectory(), "menuprefabs"));
            Assets.Scripts.Mono.Menus.LoginPanel panel = UnityEngine.Object.Instantiate(prefabs.LoadAsset<Assets.Scripts.Mono.Menus.LoginPanel>("LoginModule"));
            Assets.Scripts.Mono.Common.RewardModule rewardModule = UnityEngine.Object.Instantiate(prefabs.LoadAsset<Assets.Scripts.Mono.Common.RewardModule>("RewardMenuModule"));
            prefabs.Unload(false);
            rewardModule.Init();
            rewardModule.gameObject.SetActive(false);
            GameObject menuObject = new GameObject("MenuUIManager");
            menuObject.SetActive(false);
            Assets.Scripts.Mono.Menus.MenuUIManager menu = menuObject.AddComponent<Assets.Scripts.Mono.Menus.MenuUIManager>();
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            menu.GetType().GetField("_loginPanel", flags).SetValue(menu, panel);
            menu.GetType().GetField("_rewardModule", flags).SetValue(menu, rewardModule);
            string mail = "a" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.local";
            Backend.AddAccount(mail, "pw");
            panel.UsernameFieldContent = mail;
            panel.PasswordFieldContent = "pw";
            AchievmentManager before = Menu.AchievmentManager;

            menu.GetType().GetMethod("LoginPanelLoginButtonHandler", flags).Invoke(menu, null);
            Assert.True(StepUntil(delegate { return Menu.AchievmentManager != before; }), "the menu's login did not complete");
            Assert.True(Request(new CreateCardProfileCommand { CardId = Globals.CardsDatabase.Cards[0].DatabaseId }).success);

            BackendReceivedTask claim = null;
            Assert.True(StepUntil(delegate
            {
                claim = Backend.ReceivedTasks.Find(delegate (BackendReceivedTask r) { return r.TaskType.EndsWith("ClaimAchievmentRewardProfileTask"); });
                return claim != null && rewardModule.gameObject.activeSelf;
            }), "the achievement's reward was not claimed and shown");
            Assert.Equal(7, (int)JObject.Parse(claim.Json)["_achievmentId"]);
        }
    }
}
