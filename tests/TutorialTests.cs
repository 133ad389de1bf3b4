using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.Mono.Common;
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

        [Fact]
        public void MissionOnesScriptedBotStepsUpToThePlayerAndStrikesWithItsSword()
        {
            LocalMatch match = StartMissionOne();
            Assert.True(match.PumpUntil(delegate { return match.Server.CurrentGameState == GameState.GameStarted; }));

            // The steps as TutorialUIManager starts them once the previous ones are done: the popup, the turn panel,
            // then the AI step (move to square 2, play the first card of the hand: the sword), the pause, the attack.
            // With the bot's first-turn energy (2) and its class's speed, the data must allow a move of 2 squares and
            // the sword's cost plus its activation cost.
            Menu.Tutorial.StartNextStep();
            Menu.Tutorial.StartNextStep();
            Menu.Tutorial.StartNextStep();
            Assert.Equal(262, match.Client.GetSlots(ActorType.Player2).First(slot => slot.Type == SlotType.Weapon).Card.DatabaseId);
            Assert.True(match.Client.GetCharacterPosition(ActorType.Player2) == 2, "the bot stays on square " + match.Client.GetCharacterPosition(ActorType.Player2) + " with " + match.Server.GetCharacterRemainingMoves(ActorType.Player2) + " move(s) for square 2 (its class's speed)");
            Menu.Tutorial.StartNextStep();
            Menu.Tutorial.StartNextStep();
            Assert.True(match.Client.GetCharacterLife(ActorType.Player1) < 15, "the sword did not strike (energy left: " + match.Server.GetCharacterCurrentEnergy(ActorType.Player2) + ")");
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

        [Fact]
        public void MissionOneGoesPastItsTapStepWhenATapIsReported()
        {
            LocalMatch.BootAndLogIn();
            Menu.SetExecMode(ExecMode.Tutorial);
            Menu.SetGameMode(GameMode.Tutorial);
            Menu.InitializeGameBasedOnExecMode();
            List<MissionStep> steps = new List<MissionStep>();
            Menu.Tutorial.StepStarted += delegate(object sender, StepStartedArgs e) { steps.Add(e.Step); };
            LocalMatch match = new LocalMatch();
            match.Listen();
            // The match scene: UIManager.Start starts the local server; once the HUD is loaded it instantiates the
            // TutorialUIManager prefab; once all is loaded it tells the server it is ready.
            Menu.OnGameMapLoaded();
            MatchScene.Build();
            UnityEngine.Object.Instantiate(MatchScene.TutorialUIManagerPrefab());
            BootScene.StepFrame();
            match.Send(new NotifyClientIsReadyCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.True(match.PumpUntil(delegate { return UnityEngine.Object.FindObjectOfType<GenericPopup>() != null; }), "no mission popup");
            Assert.Single(steps);

            // The mission's popup is dismissed; the turn panel plays; the bot, driven by the mission, equips its sword,
            // then attacks (the match scene's UIManager raises the ends of these animations: here the test does).
            GenericPopup popup = UnityEngine.Object.FindObjectOfType<GenericPopup>();
            ((Button)MatchScene.GetField(popup, "_dismissButton")).onClick.Invoke();
            Assert.True(match.PumpUntil(delegate { return StepHas<CardInSlotTutorialCondition>(steps); }));
            Assert.Equal(262, match.Client.GetSlots(ActorType.Player2).First(slot => slot.Type == SlotType.Weapon).Card.DatabaseId);
            AnimationEventsHandler.OnCardPlayedAnimationEnded(262);
            Assert.True(match.PumpUntil(delegate { return StepHas<LaunchAttackTutorialCondition>(steps); }));
            AnimationEventsHandler.OnAttackSequenceAnimationStarted();
            AnimationEventsHandler.OnAttackSequenceAnimationEnded();
            Assert.True(match.PumpUntil(delegate { return StepHas<TapTutorialCondition>(steps); }));

            // The tap step waits for a tap; a tap ends it (one made while its text is still typing shows the whole text).
            int tapStep = steps.Count;
            for (int i = 0; i < 30; i++)
            {
                BootScene.StepFrame();
            }
            Assert.Equal(tapStep, steps.Count);
            for (int taps = 0; taps < 2 && steps.Count == tapStep; taps++)
            {
                TouchManagerInstance.Instance.RaiseTouchesEnded(new List<ITouch> { new TouchPoint(0, Vector2.zero) });
                BootScene.StepFrame();
                BootScene.StepFrame();
            }
            Assert.Equal(tapStep + 1, steps.Count);
            Assert.IsType<EndTurnTutorialCondition>(steps.Last().EndConditions.Single());
        }

        private static bool StepHas<TCondition>(List<MissionStep> steps)
        {
            return steps.Count > 0 && steps.Last().EndConditions.Any(condition => condition is TCondition);
        }
    }
}
