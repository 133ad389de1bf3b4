using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.Mono.Session;
using Boot;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        private int _lockedHandDrags;
        private int _lockedSquareDrags;

        // A new player (the Ubisoft account signed in on the device, the login panel's Uplay button) answers "No, thanks!" to the debug build's question whether to skip the tutorial: the intro, the
        // versus panel and the match scene start mission 1 with its forced set-up; the player plays it through the
        // tutorial's UI as its script asks (the bot's and the engine's animations end by themselves) to its win and end
        // screens, back in the menu, where the tutorial goes on with mission 2, the mission's XP kept on the backend.
        [Fact]
        public void TutorialMissionOneLaunchedFromTheMenuIsPlayedToItsEndAndBackToTheMenu()
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            PlaygroundInitializer.SignInAccount("rookie-" + System.Guid.NewGuid().ToString("N").Substring(0, 8), "Rookie", false);
            Assert.True(StepUntil(delegate { return MsdkHandler.Instance.IsMsdkInitDone; }), "no MSDK");
            ((LoginPanel)MatchScene.GetField(menu, "_loginPanel")).UplayButton.onClick.Invoke();
            AnswerNoThanks();
            Assert.True(StepUntil(delegate { return Application.loadedLevelName == GameSessionScene.Name; }), "the match scene was not loaded");
            Assert.Equal(1, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);
            Assert.True(Menu.CurrentTutorialMissionStartedArgs.HiddenHudElements.Has(HudElements.EndTurnButton));

            List<MissionStep> steps = new List<MissionStep>();
            LocalMatch match = PlayMission(steps, delegate(GameSession client)
            {
                // hands of one card, 15 and 5 hit points, the bot starts
                Assert.Equal(new List<int> { 391 }, client.GetHand(ActorType.Player1).Select(card => card.DatabaseId).ToList());
                Assert.Equal(CharacterClassType.PeonMedieval, client.GetCharacterClass(ActorType.Player2));
                Assert.Equal(5, client.GetCharacterLife(ActorType.Player2));
                Assert.Equal(ActorType.Player2, client.ActivePlayer);
            });

            Assert.Equal(GameResult.Win, match.Ended.GameResultInfos.Result);
            Assert.True(_lockedSquareDrags > 0, "the Rabbid was not dragged onto a locked square");
            Assert.Equal(1, Menu.ClientProfileSession.LastSuccessfulMission);
            JObject sec = (JObject)JObject.Parse(Backend.GetProfileDocument(Menu.ClientProfileSession.UserId))["sec"];
            Assert.Equal(match.Ended.GameResultInfos.AfterGameXpInfos.GlobalXp, sec["globalXp"].Values<int>());
            Assert.True(sec["globalXp"].Values<int>().Sum() > 0);
            AnswerNoThanks();
            Assert.True(StepUntil(delegate { return Application.loadedLevelName == GameSessionScene.Name; }), "mission 2 was not launched");
            Assert.Equal(2, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);
        }

        // A guest who skipped the tutorial picks a mission on the menu's tutorial screen (Play, Tutorial, the mission's
        // Fight) and plays it to its end, back to the main menu; mission 3's bot lands its card 135 in the weapon slot
        // that the script waits for. A card dragged from the hand while the script locks it is not played.
        [Theory]
        [InlineData(2, 9)]
        [InlineData(3, 16)]
        public void AMissionPickedOnTheTutorialScreenIsPlayedToItsEndAndBackToTheMainMenu(int mission, int stepCount)
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogInAsGuest(menu);
            ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).PlayButtonClickedEvent.Invoke();
            ((PlayModeSelectorColumn)MatchScene.GetField(menu, "_playModeSelectorColumn")).TutorialButtonClickedEvent.Invoke();
            TutorialBody body = (TutorialBody)MatchScene.GetField(menu, "_tutorialBody");
            ((Button)MatchScene.GetField(body.GetComponentsInChildren<TutorialModule>()[mission - 1], "_fightButton")).onClick.Invoke();
            Assert.True(StepUntil(delegate { return Application.loadedLevelName == GameSessionScene.Name; }), "the match scene was not loaded");
            Assert.Equal(mission, Menu.CurrentTutorialMissionStartedArgs.MissionNumber);

            List<MissionStep> steps = new List<MissionStep>();
            LocalMatch match = PlayMission(steps, delegate { });

            Assert.Equal(stepCount, steps.Count);
            Assert.True(_lockedHandDrags > 0, "no card was dragged from the locked hand");
            Assert.Equal(mission == 3, steps.Exists(step => step.EndConditions.Single() is CardInSlotTutorialCondition && ((CardInSlotTutorialCondition)step.EndConditions.Single()).CardId == 135));
            Assert.NotNull(match.Ended);
            MenuScene.ToMainMenu(Object.FindObjectOfType<MenuUIManager>());
        }

        // The debug build's question whether to skip the tutorial, answered "No, thanks!".
        private static void AnswerNoThanks()
        {
            Assert.True(StepUntil(delegate { return Object.FindObjectOfType<GenericPopup>() != null; }), "the tutorial was not offered");
            ((Button)MatchScene.GetField(Object.FindObjectOfType<GenericPopup>(), "_dismissButton")).onClick.Invoke();
        }

        // The mission's steps as a player ends them (the popup's button, taps, fingers on the hand, the slots and the board), the bot's and
        // the engine's animations ending by themselves, then the free end of the match by LocalMatch's simple policy (the fury when mission 3 has taught it)
        // and its end screens, until the mission is completed and the menu is back. The set-up is checked at the start. Where a tap is
        // waited for on the player's turn while the script has locked the player's interactions, a card that could be paid for is first
        // dragged from the hand once the UI has begun the player's turn: nothing is sent and the energy stays. Where a move is
        // waited for while the script has locked another square, the Rabbid is first dragged onto it: nothing is sent and it stays.
        private LocalMatch PlayMission(List<MissionStep> steps, System.Action<GameSession> setUp)
        {
            Menu.Tutorial.StepStarted += delegate(object sender, StepStartedArgs e) { steps.Add(e.Step); };
            bool completed = false;
            Menu.Tutorial.MissionCompleted += delegate { completed = true; };
            LocalMatch match = new LocalMatch();
            match.Listen();
            Assert.True(StepUntil(delegate { return match.Client.CurrentGameState == GameState.GameStarted; }), "the mission did not start");
            setUp(match.Client);
            List<GameCommand> sent = new List<GameCommand>();
            NetworkGatewayManager.Default.OnCommandSent = delegate(GameCommand command) { if (command.Sender == ActorType.Player1) sent.Add(command); };
            int ended = 0;
            Assert.True(match.PumpUntil(delegate
            {
                TutorialCondition condition = ended < steps.Count ? steps[ended].EndConditions.Single() : null;
                if (match.Ended != null)
                {
                    match.TapEndScreens();
                }
                else if (condition is EndGameTutorialCondition)
                {
                    match.PlayNext();
                }
                else if (condition is TapTutorialCondition && _lockedHandDrags == 0 && Locked(steps, ended) && match.Client.ActivePlayer == ActorType.Player1)
                {
                    // once the hand is dealt and the UI has begun the player's turn
                    Card card = match.Client.GetPlayableCards(ActorType.Player1).FirstOrDefault(c => Object.FindObjectOfType<SessionCards>().FindHandCard(c) != null);
                    if (card != null && (ActorType)MatchScene.GetField(Object.FindObjectOfType<UIManager>(), "_playingActor") == ActorType.Player1)
                    {
                        int energy = match.Client.GetCharacterCurrentEnergy(ActorType.Player1);
                        int count = sent.Count;
                        match.DragFromTheHand(card);
                        Assert.Equal(count, sent.Count);
                        Assert.Equal(energy, match.Client.GetCharacterCurrentEnergy(ActorType.Player1));
                        _lockedHandDrags++;
                    }
                }
                else if (condition is MovePlayerOnBoardSpaceTutorialCondition && _lockedSquareDrags == 0 && LockedSquare(match, condition) >= 0 && match.Client.ActivePlayer == ActorType.Player1 && match.HudIdle)
                {
                    int position = match.Client.GetCharacterPosition(ActorType.Player1);
                    int count = sent.Count;
                    match.DragTheRabbid(LockedSquare(match, condition));
                    Assert.Equal(count, sent.Count);
                    Assert.Equal(position, match.Client.GetCharacterPosition(ActorType.Player1));
                    _lockedSquareDrags++;
                }
                else if (condition != null && EndStep(match, condition))
                {
                    ended++;
                }
                return completed && Application.loadedLevelName == "Menu";
            }), "the mission stopped at step " + steps.Count + " (" + (ended < steps.Count ? steps[ended].EndConditions.Single().GetType().Name : "-") + ")");
            return match;
        }

        // A square of the board that the script has locked, other than the Rabbid's and the step's; -1 when none is.
        private static int LockedSquare(LocalMatch match, TutorialCondition condition)
        {
            List<GroundTile> tiles = Object.FindObjectOfType<SessionArena>().BoardTiles;
            int position = match.Client.GetCharacterPosition(ActorType.Player1);
            int space = ((MovePlayerOnBoardSpaceTutorialCondition)condition).Space;
            for (int i = 0; i < tiles.Count; i++)
            {
                if ((bool)MatchScene.GetField(tiles[i], "_lockColliderState") && i != position && i != space)
                {
                    return i;
                }
            }
            return -1;
        }

        // Whether the player's interactions are off at the step, as the script's last change up to it leaves them.
        private static bool Locked(List<MissionStep> steps, int step)
        {
            for (int i = step; i >= 0; i--)
            {
                ChangePlayerInteractionEnabilityTutorialAction change = steps[i].Actions.OfType<ChangePlayerInteractionEnabilityTutorialAction>().LastOrDefault();
                if (change != null)
                {
                    return !change.Enabled;
                }
            }
            return false;
        }

        // What the player does for the step with the HUD and fingers, once the match is where the step waits and the HUD
        // is idle; false until then. The steps that the bot or the engine end need nothing.
        private static bool EndStep(LocalMatch match, TutorialCondition condition)
        {
            GameSession client = match.Client;
            bool playersTurn = client.ActivePlayer == ActorType.Player1;
            bool ready = playersTurn && match.HudIdle;
            if (condition is DismissPopupTutorialCondition)
            {
                GenericPopup popup = Object.FindObjectOfType<GenericPopup>();
                if (popup == null)
                {
                    return false;
                }
                ((Button)MatchScene.GetField(popup, "_dismissButton")).onClick.Invoke();
            }
            else if (condition is CardInSlotTutorialCondition && ((CardInSlotTutorialCondition)condition).Player == PlayerType.Player)
            {
                if (!ready)
                {
                    return false;
                }
                int card = ((CardInSlotTutorialCondition)condition).CardId;
                match.DragFromTheHand(client.GetHand(ActorType.Player1).First(c => c.DatabaseId == card));
            }
            else if (condition is LaunchAttackTutorialCondition && playersTurn)
            {
                // once the weapon's slot glows
                if (!ready || !match.Hud.Slots.GetGraphicSlot(true, SlotType.Weapon).ActivableLayout.activeSelf)
                {
                    return false;
                }
                match.PullSlot(client.GetWeapon(ActorType.Player1));
            }
            else if (condition is MovePlayerOnBoardSpaceTutorialCondition)
            {
                if (!ready)
                {
                    return false;
                }
                match.DragTheRabbid(((MovePlayerOnBoardSpaceTutorialCondition)condition).Space);
            }
            else if (condition is TapTutorialCondition)
            {
                // a tap made while the text is still typing shows the whole text; the next one ends the step
                Finger.Tap(null);
                Finger.Tap(null);
            }
            else if (condition is EndTurnTutorialCondition && ((EndTurnTutorialCondition)condition).Player == ActorType.Player1)
            {
                if (!ready || !match.Hud.Buttons.EndTurnButton.interactable)
                {
                    return false;
                }
                match.Hud.Buttons.EndTurnButton.onClick.Invoke();
            }
            return true;
        }
    }
}
