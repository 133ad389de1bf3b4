using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using Assets.Scripts.Mono.Tutorial;
using Boot;
using TouchScript;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        [Fact]
        public void TutorialMissionOneStartsThroughMenuWithItsForcedSetUp()
        {
            LocalMatch match = StartMissionOne();
            GameSession client = match.Client;

            Assert.Equal(1, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);
            Assert.True(Menu.CurrentTutorialMissionStartedArgs.HiddenHudElements.Has(HudElements.EndTurnButton));
            Assert.Equal(GameState.GameStarted, client.CurrentGameState);
            Assert.False(client.IsWaitingForMulliganCommands());
            Assert.Equal(CharacterClassType.Ninja, client.GetCharacterClass(ActorType.Player1));
            Assert.Equal(CharacterClassType.PeonMedieval, client.GetCharacterClass(ActorType.Player2));
            // Hands of one card, drawn in the mission's deck order; 15 and 5 hit points; the bot starts.
            Assert.Equal(new List<int> { 391 }, client.GetHand(ActorType.Player1).Select(card => card.DatabaseId).ToList());
            Assert.Equal(1, client.GetCardsInHandCount(ActorType.Player2));
            Assert.Equal(15, client.GetCharacterLife(ActorType.Player1));
            Assert.Equal(5, client.GetCharacterLife(ActorType.Player2));
            Assert.Equal(15, match.Server.GetCharacterLife(ActorType.Player1));
            Assert.Equal(5, match.Server.GetCharacterLife(ActorType.Player2));
            Assert.Equal(ActorType.Player2, client.ActivePlayer);
            Assert.Equal(1, client.GetCharacterPosition(ActorType.Player1));
            Assert.Equal(4, client.GetCharacterPosition(ActorType.Player2));
        }

        // Tutorial mission 1 as the menus launch it (LaunchTutorial) and the match scene starts it (UIManager.Start,
        // then the UI's readiness once its assets are loaded).
        private static LocalMatch StartMissionOne()
        {
            LocalMatch.BootAndLogIn();
            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.SetGameMode(GameMode.Tutorial);
            Menu.InitializeGameBasedOnExecMode();
            LocalMatch match = new LocalMatch();
            match.Listen();
            Menu.OnGameMapLoaded();
            match.Send(new NotifyClientIsReadyCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            return match;
        }

        // A mission as the menus launch it after the ones before (the profile's last won mission), played as its script
        // asks: the player wins, the tutorial's end goes to the backend and the menu's next launch starts the next mission.
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void EachMissionIsPlayedToTheEndOfItsMatchAndSendsTheTutorialEnd(int mission)
        {
            LocalMatch match = PlayMission(mission, new List<MissionStep>());

            Assert.Equal(GameResult.Win, match.Ended.GameResultInfos.Result);
            Assert.Equal(0, match.Server.GetCharacterLife(ActorType.Player2));
            Assert.True(TutorialEndSent(), "the tutorial end was not sent");
            Menu.OnMainmenuLoaded();
            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.InitializeGameBasedOnExecMode();
            Assert.Equal(mission + 1, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);
        }

        // Mission 3 as the menu's mission button starts it: the bot's card 135 lands in the weapon slot that the script
        // waits for (EndStep checks the slot a step names), and the mission plays through all its steps to the match's end.
        [Fact]
        public void MissionThreePlayedAsItsScriptAsksPutsTheBotsCard135InItsWeaponSlot()
        {
            List<MissionStep> steps = new List<MissionStep>();
            LocalMatch match = PlayMission(3, steps);

            Assert.Contains(steps, step => step.EndConditions.Single() is CardInSlotTutorialCondition);
            Assert.Equal(16, steps.Count);
            Assert.NotNull(match.Ended);
            Assert.True(TutorialEndSent(), "the tutorial end was not sent");
        }

        private static bool TutorialEndSent()
        {
            return StepUntil(delegate { return Backend.ReceivedTasks.Exists(t => t.ProfileId == Menu.ClientProfileSession.UserId && t.TaskType.EndsWith("NotifyTutorialMissionEndProfileTask")); });
        }

        // The mission played as its script asks, with the TutorialUIManager placeholder of data/Resources that the
        // match scene's UIManager loads: each step's end comes as the match scene gives it (the popup's button, the
        // ends of the turn, card, move and attack animations, taps, the player's own commands), then the free end of
        // the match, until the mission is completed.
        private static LocalMatch PlayMission(int mission, List<MissionStep> steps)
        {
            LocalMatch.BootAndLogIn();
            Menu.ClientProfileSession.LastSuccessfulMission = mission - 1;
            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.SetGameMode(GameMode.Tutorial);
            Menu.InitializeGameBasedOnExecMode();
            Assert.Equal(mission, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);
            Menu.Tutorial.StepStarted += delegate(object sender, StepStartedArgs e) { steps.Add(e.Step); };
            bool completed = false;
            Menu.Tutorial.MissionCompleted += delegate { completed = true; };
            LocalMatch match = new LocalMatch();
            match.Listen();
            MatchScene.Build();

            int ended = 0;
            int playedTurn = 0;
            Assert.True(match.PumpUntil(delegate
            {
                // the tutorial's UI stalls on the bot's cards for its hidden slots (issue 25, left): its readiness is said here
                if (match.Server.IsWaitingForPlayersToBeReady())
                {
                    match.Send(new NotifyClientIsReadyCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
                }
                TutorialCondition condition = ended < steps.Count ? steps[ended].EndConditions.Single() : null;
                if (match.Ended != null)
                {
                    UnityEngine.Object.FindObjectOfType<TutorialUIManager>().LeaveTutorialSession();
                }
                else if (condition is EndGameTutorialCondition)
                {
                    if (match.Client.ActivePlayer == ActorType.Player1 && match.Server.CurrentGameState == GameState.GameStarted && playedTurn != match.Client.CurrentTurn)
                    {
                        playedTurn = match.Client.CurrentTurn;
                        match.PlayTurn(false);
                    }
                }
                else if (condition != null && EndStep(match, condition))
                {
                    ended++;
                }
                return completed && match.Ended != null;
            }), "mission " + mission + " stopped at step " + steps.Count + " (" + (ended < steps.Count ? steps[ended].EndConditions.Single().GetType().Name : "-") + ")");
            return match;
        }

        // Ends the step's condition as the match scene would, once the match is where the step waits; false until then.
        private static bool EndStep(LocalMatch match, TutorialCondition condition)
        {
            GameSession client = match.Client;
            if (condition is DismissPopupTutorialCondition)
            {
                GenericPopup popup = UnityEngine.Object.FindObjectOfType<GenericPopup>();
                if (popup == null)
                {
                    return false;
                }
                ((Button)MatchScene.GetField(popup, "_dismissButton")).onClick.Invoke();
            }
            else if (condition is CardInSlotTutorialCondition)
            {
                CardInSlotTutorialCondition card = (CardInSlotTutorialCondition)condition;
                if (card.Player == PlayerType.Player)
                {
                    match.Send(new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, CardId = client.GetHand(ActorType.Player1).First(c => c.DatabaseId == card.CardId).SessionId });
                }
                Assert.Equal(card.CardId, client.GetSlots(card.Player == PlayerType.Player ? ActorType.Player1 : ActorType.Player2).Single(slot => slot.Type == card.Slot).Card.DatabaseId);
                AnimationEventsHandler.OnCardPlayedAnimationEnded(card.CardId);
            }
            else if (condition is LaunchAttackTutorialCondition)
            {
                // the bot's scripted strike is made when its step starts, the player's is made here
                ActorType attacked = GameTools.GetOtherPlayer(client.ActivePlayer);
                int life = attacked == ActorType.Player1 ? 15 : client.GetCharacterLife(attacked);
                if (attacked == ActorType.Player2)
                {
                    match.Send(new PayAbilityCostCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, CardId = client.GetWeapon(ActorType.Player1).SessionId });
                }
                Assert.True(client.GetCharacterLife(attacked) < life, "the scripted attack did not strike");
                AnimationEventsHandler.OnAttackSequenceAnimationStarted();
                AnimationEventsHandler.OnAttackSequenceAnimationEnded();
            }
            else if (condition is MovePlayerOnBoardSpaceTutorialCondition)
            {
                int space = ((MovePlayerOnBoardSpaceTutorialCondition)condition).Space;
                match.Send(new MoveActionCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, Position = space });
                AnimationEventsHandler.OnRabbidMoveAnimationEnded(new GraphicEvent { Args = new CharacterMovedArgs { EventActor = ActorType.Player1, Destination = client.GetCharacterPosition(ActorType.Player1) } });
            }
            else if (condition is TapTutorialCondition)
            {
                // a tap made while the text is still typing shows the whole text; the next one ends the step
                TouchManagerInstance.Instance.RaiseTouchesEnded(new List<ITouch> { new TouchPoint(0, Vector2.zero) });
                BootScene.StepFrame();
                TouchManagerInstance.Instance.RaiseTouchesEnded(new List<ITouch> { new TouchPoint(0, Vector2.zero) });
            }
            else if (condition is EndTurnTutorialCondition)
            {
                ActorType player = ((EndTurnTutorialCondition)condition).Player;
                if (player == ActorType.Player1 && client.ActivePlayer == ActorType.Player1)
                {
                    match.Send(new EndTurnCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
                }
                if (client.ActivePlayer == player)
                {
                    return false;
                }
                AnimationEventsHandler.OnPlayerEndTurnAnimationEnded(player);
            }
            return true;
        }
    }
}
