using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Achievments;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Jobs 13 (missions, quests, achievements, rewards, season reset) and the XP part of 18, with the backend as the
    // start sets it up (LocalServices.StartBackend): it does the server's part of the tasks; no test supplies one.
    public class MissionTests : ProfileTest
    {
        // A new account's login asks once for its quests and missions; the login fails here (no answer) when the
        // resets leave the profile as it was. The quests come from the quest task (6), the missions are the first
        // ordered one (1) and the repeatable ones, and the day's quest is not done and the mission day ends.
        [Fact]
        public void NewAccountLogsInWithQuestsAndMissionsFromTheTaskDatabase()
        {
            Login();

            NodeProfile profile = Session.Profile;
            Assert.Single(Tasks("ResetQuestTask"));
            Assert.Single(Tasks("ResetMissionTask"));
            Assert.Equal(6, Menu.QuestManager.GetCurrentQuestId());
            Assert.Equal(100, Assert.Single(Menu.QuestManager.GetQuestIndex(1).Param.RewardList).Amount);
            Assert.False(profile.IsCurrentQuestDayCompleted);
            Assert.Equal(new[] { 1, 3, 5, 17 }, profile.MissionsParameters.Content.Select(m => m.Id));
            Assert.InRange(profile.TimeUntilTheEndOfMissions.TotalHours, 23, 24);
        }

        // Crafting a first card raises the craft counter; the reload raises the CraftFirstCard achievement (task 7)
        // once, its reward (50 craft currency) is claimed as the menu claims it, and a second claim is refused.
        [Fact]
        public void FirstCraftRaisesAchievmentWhoseRewardIsClaimedOnce()
        {
            string mail = Login();
            CardHolder card = Globals.CardsDatabase.Cards.First(c => c.Released && c.IsCreable);
            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = Globals.CraftDatabase.GetCraftCreationCost(card.Rarity); });
            List<int> raised = new List<int>();
            Menu.AchievmentManager.RegisterAchievmentCompleteHandler(delegate (object s, AchievmentCompletedArgs e) { raised.Add(e.AchievmentId); });

            SendAndSucceed(new CreateCardProfileCommand { CardId = card.DatabaseId });
            Assert.Equal(7, Assert.Single(raised));

            ClaimAchievmentRewardProfileCommand claim = new ClaimAchievmentRewardProfileCommand { AchievmentId = 7 };
            NodeProfileEventArgs claimed = SendAndSucceed(claim);
            Assert.Equal(7, ((ClaimTaskRewardData)((ProfileTaskCompleteEventArgs)claimed).output.data).TaskId);
            Assert.Equal(50, Session.Profile.CraftCurrency);
            Assert.True(Session.Profile.IsAchievementComplete(7));
            NodeProfileEventArgs again = Send(claim);
            Assert.Equal((int)NOSEC.INVALID_REWARD_CLAIM, again.errorCode);
            Assert.Equal(50, Session.Profile.CraftCurrency);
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

        // A new season: the load asks for a season reset, whose answer reaches the SeasonReset event and the session
        // goes on; the previous rank (8: the rank-10 tier, task 15) is kept and its tier's rewards given.
        [Fact]
        public void SeasonResetGivesRewardsOfPreviousRankTier()
        {
            string mail = Login();
            GiveSecuredData(mail, delegate (JObject sec) { sec["rank"] = 8; sec["stars"] = 2; });
            SeasonResetData reset = null;
            Session.SeasonReset += delegate (object s, NodeProfileEventArgs e) { reset = e as SeasonResetData; };
            Backend.CurrentSeason = 2;
            try
            {
                Reload();
            }
            finally
            {
                Backend.CurrentSeason = 1;
            }

            Assert.Equal(8, reset.PreviousSeasonRank);
            Assert.True(reset.PlayedPreviousSeason);
            Assert.Equal(8, Session.LastSeasonRank);
            Assert.Equal(15, RewardManager.GetSeasonResetId(Session.LastSeasonRank));
            // as the season's reward screen shows its text
            Assert.Equal("Season ended at rank 10 or better.", Assets.Scripts.Localization.Strings.GetLocalizedTaskDescription(15));
            Assert.Equal(15, Session.Profile.Rank);
            Assert.Equal(2, reset.RewardsList.Count);
            Assert.Equal(RewardType.SeasonResetCard, reset.RewardsList[0].Type);
            Assert.Equal(CardRarity.Rare, Globals.CardsDatabase.FindCard(reset.RewardsList[0].ValueId).Rarity);
            Assert.True(Session.CardsCollection.Contains(reset.RewardsList[0].ValueId));
            Assert.Equal(200, reset.RewardsList[1].Amount);
            Assert.Equal(200, Session.Currency);
        }

        // The first tutorial game won: GameEndProcessor computes the XP of the player's class (45 - the loser's
        // life, +20 at level 1), levels up past Globals.XpNeedToLevelUp, collects the level-2 reward (task 9) and
        // sends the new XP with the tutorial end; after a reload the level and the reward (40 coins) stay.
        [Fact]
        public void TutorialWinGivesXpLevelUpAndItsReward()
        {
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
            int goldBefore = Session.Currency;
            Assert.Equal(1, Menu.GetLevelOfClass(CharacterClassType.Ninja));
            GameEndedArgs ended = null;
            client.GameEnded += delegate (object s, GameEndedArgs e) { ended = e; };
            NetworkGatewayManager.Default.Send(new ConcedeCommand { Sender = Menu.GetAiPlayer(), Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return ended != null && Tasks("NotifyTutorialMissionEndProfileTask").Count > 0; }), "the tutorial end was not sent");

            int xp = xpBefore + 45 - botLife + 20 - Globals.XpNeedToLevelUp(1);
            Assert.Equal(GameResult.Win, ended.GameResultInfos.Result);
            Assert.Equal(2, ended.GameResultInfos.AfterGameXpInfos.Level[ninja]);
            Assert.Equal(xp, ended.GameResultInfos.AfterGameXpInfos.XpInLevel[ninja]);
            Assert.Equal(9, ended.GameResultInfos.LevelUpRewardId);
            JObject levelReward = Tasks("CollectLevelRewardProfileTask").Single();
            Assert.Equal(9, (int)levelReward["_levelUpRewardId"]);
            JObject tutorialEnd = Tasks("NotifyTutorialMissionEndProfileTask").Single();
            Assert.Equal(2, (int)tutorialEnd["_xpInfos"]["_level"][ninja]);
            Assert.Equal(xp, (int)tutorialEnd["_xpInfos"]["_xpInLevel"][ninja]);
            Reload();
            Assert.Equal(goldBefore + 40, Session.Currency);
            Assert.Equal(2, Menu.GetLevelOfClass(CharacterClassType.Ninja));
            Assert.Equal(xp, Menu.GetXpInLevelOfClass(CharacterClassType.Ninja));
        }

        // Mission rules over two matches with the manager made at login: the mission against a given opponent class
        // (task 17: win against a Ninja) does not advance when a Knight is beaten, nor the Knight-only PlayGame mission
        // (task 5) for a Wizard; it completes once when a Ninja is beaten, and its reward (50 coins) is collected once.
        [Fact]
        public void MissionAgainstNinjaCompletesOnceAndItsRewardIsCollectedOnce()
        {
            Login();
            MissionManager manager = Menu.MissionManager;
            Mission againstNinja = manager.GetMissionByTaskId(17);
            Assert.Equal(CharacterClassType.Ninja, Assert.Single(againstNinja.MissionParameters.RequiredOpponentTypes.Types));
            List<MissionCompletedArgs> completed = new List<MissionCompletedArgs>();
            manager.RegisterMissionCompleteHandler(delegate (object s, MissionCompletedArgs e) { completed.Add(e); });

            WinSoloMatch(CharacterClassType.Wizard, CharacterClassType.Knight);
            Assert.Equal(0, againstNinja.CompletionCounter);
            WinSoloMatch(CharacterClassType.Wizard, CharacterClassType.Ninja);

            Assert.True(againstNinja.IsComplete);
            Assert.Equal(0, manager.GetMissionByTaskId(5).CompletionCounter);
            Assert.Equal("Knight in training", manager.GetMissionByTaskId(5).ComputeMissionTitle());
            Assert.Equal(17, Assert.Single(completed).MissionId);
            Assert.Equal(ActorType.Player1, completed[0].Actor);
            Assert.True(manager.HasUnclaimedCompletedMission());
            int index = Session.MissionParameters.Content.FindIndex(p => p.Id == 17);
            CollectMissionRewardProfileCommand collect = new CollectMissionRewardProfileCommand { MissionIndex = index, Reward = againstNinja.MissionParameters.Reward };
            SendAndSucceed(collect);
            Assert.True(Session.CurrentCompletedMissions[index]);
            Assert.False(manager.HasUnclaimedCompletedMission());
            Assert.Equal(50, Session.Currency);
            Assert.Equal((int)NOSEC.INVALID_REWARD_CLAIM, Send(collect).errorCode);
            Reload();
            Assert.Equal(50, Session.Currency);
        }

        // Mission rules, in the match: a card the player plays advances the PlayCards mission (task 1); the bot's
        // cards, played in its turn, do not.
        [Fact]
        public void PlayerCardPlayedAdvancesPlayCardsMissionAndBotCardsDoNot()
        {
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

        // Achievement rules: connecting Facebook on a profile that never counted it (no counter yet) asks the
        // backend to count it, as the ConnectToFacebook achievement needs.
        [Fact]
        public void FacebookConnectionOnProfileWithoutCounterIsCounted()
        {
            Login();
            Assert.Equal(-1, Menu.ClientProfileSession.Profile.GetCountForAchievmentType(AchievmentCounterType.ConnectToFaceBook));
            SocialUI socialUi = SocialUI.SpawnSocialUi(Menu.ClientProfileSession.Profile);
            Menu.AchievmentManager.RegisterForSocialEvents(socialUi);

            socialUi.FacebookConnectionChangedState(true);

            Assert.True(StepUntil(delegate { return Tasks("UpdateFacebookConnectCountProfileTask").Count > 0; }), "the Facebook connection was not counted");
        }

        // === helpers ===

        // Logs in a new account as the login panel does, then creates the managers as
        // MenuUIManager.LoginCompletedHandler does.
        private static string Login()
        {
            string mail = StartAndLogIn();
            Menu.InitializeMissionManager();
            Menu.InitializeQuestManager();
            Menu.InitializeAchievmentManager();
            return mail;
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

        // A new season while the player is in the menu: the season's end popup, closed, opens its reward screen, which a
        // tap closes; the new season's popup follows.
        [Fact]
        public void ASeasonResetShowsItsRankThenItsRewardsThenTheNewSeason()
        {
            RunBootFlow();
            Assets.Scripts.Mono.Menus.MenuUIManager menu = MenuScene.Build();
            Assets.Scripts.Mono.Common.RewardModule rewardModule = (Assets.Scripts.Mono.Common.RewardModule)MatchScene.GetField(menu, "_rewardModule");
            Assets.Scripts.Mono.Menus.Popups.RankPopup rankPopup = (Assets.Scripts.Mono.Menus.Popups.RankPopup)MatchScene.GetField(menu, "_rankPopup");
            string account = "s" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MenuScene.LogIn(menu, account);
            GiveSecuredData(account, delegate (JObject sec) { sec["rank"] = 8; sec["stars"] = 2; });
            Backend.CurrentSeason = 2;
            try
            {
                Assert.Empty(MenuScene.Logged(delegate
                {
                    Reload();
                    Assert.True(StepUntil(delegate { return rankPopup.gameObject.activeSelf; }), "no season end popup");
                    rankPopup.CloseButton.onClick.Invoke();
                    Assert.True(StepUntil(delegate { return rewardModule.gameObject.activeSelf; }), "no season reward screen");
                    Button tapToContinue = (Button)MatchScene.GetField(rewardModule, "_tapToContinueButton");
                    Assert.True(StepUntil(delegate { return tapToContinue.enabled; }), "the reward screen cannot be tapped");
                    tapToContinue.onClick.Invoke();
                    Assert.True(StepUntil(delegate { return !rewardModule.gameObject.activeSelf && rankPopup.gameObject.activeSelf; }), "the new season's popup did not follow");
                }));
            }
            finally
            {
                Backend.CurrentSeason = 1;
            }
        }

        // A login through the menu's login panel: an achievement completed afterwards (the first craft) is claimed by
        // the menu at once and its reward shown.
        [Fact]
        public void AnAchievmentCompletedAfterAMenuLoginIsClaimedAndItsRewardShown()
        {
            RunBootFlow();
            Assets.Scripts.Mono.Menus.MenuUIManager menu = MenuScene.Build();
            Assets.Scripts.Mono.Common.RewardModule rewardModule = (Assets.Scripts.Mono.Common.RewardModule)MatchScene.GetField(menu, "_rewardModule");
            string mail = "m" + Guid.NewGuid().ToString("N").Substring(0, 8);

            MenuScene.LogIn(menu, mail);
            CardHolder card = Globals.CardsDatabase.Cards.First(c => c.Released && c.IsCreable);
            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = Globals.CraftDatabase.GetCraftCreationCost(card.Rarity); });
            SendAndSucceed(new CreateCardProfileCommand { CardId = card.DatabaseId });

            Assert.True(StepUntil(delegate { return rewardModule.gameObject.activeSelf; }), "the achievement's reward was not shown");
            // its tap to continue comes on once the panel has animated in; a tap closes it
            UnityEngine.UI.Button tap = (UnityEngine.UI.Button)MatchScene.GetField(rewardModule, "_tapToContinueButton");
            Assert.True(StepUntil(delegate { return tap.enabled; }), "tap to continue stayed off");
            tap.onClick.Invoke();
            Assert.True(StepUntil(delegate { return !rewardModule.gameObject.activeSelf; }), "the reward screen did not close");
            Assert.Equal(7, (int)Tasks("ClaimAchievmentRewardProfileTask").Single()["_achievmentId"]);
            Assert.True(Session.Profile.IsAchievementComplete(7));
        }
    }
}
