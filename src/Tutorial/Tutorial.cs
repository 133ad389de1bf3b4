/*
 * Drives a scripted three-mission tutorial on top of a normal game session. StartNextMission
 * resets the per-mission state, fills both decks, builds an ordered list of steps (each finished
 * by one end condition and carrying UI actions) plus a queue of forced AI commands tied to step
 * indices, forces the session's hit points and starting player, then raises MissionStarted. The
 * caller then calls StartNextStep each time the current step's condition is met. Each call
 * advances the index, runs any AI commands queued for that index, and raises StepStarted, until
 * running past the last step records the mission as won and raises MissionCompleted.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;

namespace Assets.Scripts
{
    /// <summary>
    /// Expected call order: assign GameSession, call StartNextMission, then call StartNextStep once
    /// to enter step 0 and again each time that step ends; LastSuccessfulMission decides which
    /// mission StartNextMission builds.
    /// </summary>
    public class Tutorial
    {
        /// <summary>
        /// Raised at the end of StartNextMission, after decks, board positions and session
        /// overrides are in place, carrying the mission number, the HUD elements to hide and the
        /// contextual help flags.
        /// </summary>
        public event EventHandler<MissionStartedEventArgs> MissionStarted;
        /// <summary>
        /// Raised by StartNextStep when the step index passes the last step; the result is always
        /// GameResult.Win because no other completion path exists here.
        /// </summary>
        public event EventHandler<MissionCompletedEventArgs> MissionCompleted;
        /// <summary>
        /// Raised for every step entered, after any AI commands queued for that step index have
        /// been issued.
        /// </summary>
        public event EventHandler<StepStartedArgs> StepStarted;

        /// <summary>
        /// Must be set before StartNextMission, because the per-mission session overrides call
        /// methods on this session.
        /// </summary>
        public GameSession GameSession { set { _gameSession = value; } }

        /// <summary>
        /// Board space per player, index 0 for Player1 and 1 for Player2, written by the mission
        /// setup and pushed to both client and emulated server sessions.
        /// </summary>
        private int[] _initialPosition = new int[2];
        /// <summary>
        /// Index 0 holds the local player's deck, index 1 the opponent's; both are replaced with
        /// new holders at the start of every mission.
        /// </summary>
        private DeckHolder[] _decks = new DeckHolder[2];
        private GameSession _gameSession;

        /// <summary>
        /// Number of the highest mission finished; the next mission started is this value plus one,
        /// so 0 means mission 1 comes next.
        /// </summary>
        private int _lastSuccessfulMission;

        private int _currentMission;
        /// <summary>
        /// Index into _steps; -1 means the mission was built but no step has started yet.
        /// </summary>
        private int _currentStep;

        /// <summary>
        /// Flags combined with Add during mission setup and reset to None at the start of each
        /// mission.
        /// </summary>
        private HudElements _initialHiddenElements;
        /// <summary>
        /// Flags combined with Add by missions 1 and 3; StartNextMission does not reset it.
        /// </summary>
        private ContextualHelp _contextualHelp;
        /// <summary>
        /// Ordered steps of the current mission; a step's position in this list is the index that
        /// StartNextStep, AI steps and _freeAiStepIdx refer to.
        /// </summary>
        private List<MissionStep> _steps;
        /// <summary>
        /// Queue of forced AI command batches; only the head is ever checked and removed, so
        /// batches must be added in ascending step order to fire.
        /// </summary>
        private List<AiMissionStep> _aiSteps = new List<AiMissionStep>();
        /// <summary>
        /// First step index from which HasAutonomousAi reports true; each mission setup sets it.
        /// </summary>
        private int _freeAiStepIdx;
        private bool _forceCameraZoomOnHit;
        private EArena _arena;
        private string _playerName;
        private string _opponentName;
        private string _opponentDeckId;
        /// <summary>
        /// Move points for the player in the current mission: 3, 4 and 5 for missions 1, 2 and 3.
        /// </summary>
        private int _overridenPlayerMovePoints;

        public int LastSuccessfulMission { get { return _lastSuccessfulMission; } set { _lastSuccessfulMission = value; } }

        /// <summary>
        /// Only true once mission 3 has been recorded, since StartNextStep stores the finished
        /// mission number here.
        /// </summary>
        public bool Completed { get { return _lastSuccessfulMission >= 3; } }

        public int GetCharacterInitialPosition(ActorType player)
        {
            // Any actor other than Player1 maps to slot 1.
            var playerIndex = player == ActorType.Player1 ? 0 : 1;

            return _initialPosition[playerIndex];
        }

        public CharacterClassType PlayerClassType { get { return _decks[0].Class; } }
        public CharacterClassType OpponentClassType { get { return _decks[1].Class; } }
        public EArena Arena { get { return _arena; } }
        public int OverridenPlayerMovePoints { get { return _overridenPlayerMovePoints; } }

        public bool HasAutonomousAi()
        {
            // Compares the current step with the mission's free index; in mission 1, for example,
            // this becomes true at step 17, the final EndGame step, and stays false while
            // _currentStep is -1.
            return _currentStep >= _freeAiStepIdx;
        }

        public string PlayerName { get { return _playerName; } }
        public string OpponentName { get { return _opponentName; } }
        public string OpponentDeckId { get { return _opponentDeckId; } }

        public bool ForceCameraZoomOnHit { get { return _forceCameraZoomOnHit; } }

        /// <summary>
        /// Mission 1 gives PeonMedieval, mission 2 PeonSciFi, and every other value, including
        /// mission 3, falls to Knight.
        /// </summary>
        public static CharacterClassType GetOpponent(int missionIdx)
        {
            switch (missionIdx)
            {
                case 1:
                    return CharacterClassType.PeonMedieval;
                case 2:
                    return CharacterClassType.PeonSciFi;
                default:
                    return CharacterClassType.Knight;
            }
        }

        public void StartNextMission()
        {
            // With LastSuccessfulMission at 0 this builds mission 1; only 1, 2 and 3 have setup
            // branches below, so other numbers leave the step list and decks empty.
            _currentMission = _lastSuccessfulMission + 1;
            // Starting at -1 lets the first StartNextStep call land on step 0.
            _currentStep = -1;
            _initialHiddenElements = HudElements.None;
            _playerName = Strings.GetTutorialPlayerName(_currentMission);
            _opponentName = Strings.GetTutorialOpponentName(_currentMission);

            // Must be a fresh list before the Initialize methods run, because AddStep appends to
            // it.
            _steps = new List<MissionStep>();

            // The player always plays Ninja; the decks are created before setup so the Initialize
            // methods can add cards to them.
            _decks[0] = new DeckHolder() { Class = CharacterClassType.Ninja };
            _decks[1] = new DeckHolder() { Class = GetOpponent(_currentMission) };
            
            switch (_currentMission)
            {
                case 1:
                    InitializeMission1();
                    break;
                case 2:
                    InitializeMission2();
                    break;
                case 3:
                    InitializeMission3();
                    break;
            }

            // Handed to the deck manager only after setup has filled the card lists.
            DeckManager.Default.LocalPlayerDeck = _decks[0];
            DeckManager.Default.Player1Deck = _decks[0];
            DeckManager.Default.Player2Deck = _decks[1];

            // Read after setup so it reflects the opponent deck built for this mission.
            _opponentDeckId = _decks[1].Id.ToString();

            // Session overrides come after the decks are assigned, in a second switch on the same
            // mission number.
            switch (_currentMission)
            {
                case 1:
                    HackGameLogicForMission1();
                    break;
                case 2:
                    HackGameLogicForMission2();
                    break;
                case 3:
                    HackGameLogicForMission3();
                    break;
            }

            // The positions chosen by setup are applied to both the client session and the
            // emulated server session so the two agree.
            Menu.ClientGameSession.ChangeCharactersPosition(_initialPosition[0], _initialPosition[1]);
            Menu.EmulatedServerSession.ChangeCharactersPosition(_initialPosition[0], _initialPosition[1]);

            OnMissionStarted(new MissionStartedEventArgs
            {
                MissionNumber = _currentMission,
                HiddenHudElements = _initialHiddenElements,
                ContextualComments = _contextualHelp
            });
        }

        public void StartNextStep()
        {
            // Advances first, so the index reported below is the step now entering.
            ++_currentStep;

            // Running past the last step ends the mission; mission 1, for example, has 18 steps,
            // so the call that moves the index to 18 completes it.
            if (_currentStep >= _steps.Count)
            {
                // Recording the mission here is what makes the next StartNextMission build the
                // following mission and what Completed reads.
                _lastSuccessfulMission = _currentMission;
                OnMissionCompleted(new MissionCompletedEventArgs
                {
                    MissionNumber = _currentMission,
                    MissionResult = GameResult.Win
                });
                return;
            }

            // Only the head of the AI queue is compared; in mission 1 the batches sit at steps 2,
            // 4, 6 and 14 and fire as the index reaches each in turn.
            if (_aiSteps.Count > 0 && _aiSteps[0].StepId == _currentStep)
            {
                // AI commands are issued before StepStarted so the opponent's actions are under
                // way when listeners react to the new step.
                ExecuteNextAiStep();
            }

            OnStepStarted(new StepStartedArgs
            {
                StepNumber = _currentStep,
                Step = _steps[_currentStep]
            });
        }

        private void ExecuteNextAiStep()
        {
            // Commands run in the order they were added; mission 3's last batch, for example,
            // unleashes fury, activates card 391 and then ends the turn.
            var commands = _aiSteps[0].Actions;

            foreach (var command in commands)
            {
                // Each branch matches one command type and continues; a command of any other type
                // falls through and is skipped.
                if (command is ForceAiActivationAiAction)
                {
                    Menu.ActivateAi();
                    continue;
                }

                if (command is MoveTutorialAiAction)
                {
                    Menu.Ai.ForceMoveCommand(((MoveTutorialAiAction)command).Space);
                    continue;
                }

                if (command is EndTurnTutorialAiAction)
                {
                    Menu.Ai.ForceEndTurnCommand();
                    continue;
                }

                if (command is PlayCardTutorialAiAction)
                {
                    Menu.Ai.ForcePlayCardCommand(((PlayCardTutorialAiAction)command).IndexInHand);
                    continue;
                }

                if (command is ActivateCardTutorialAiAction)
                {
                    Menu.Ai.ForceActivateCardCommand(((ActivateCardTutorialAiAction)command).CardId);
                    continue;
                }

                if (command is UnleashFuryTutorialAiAction)
                {
                    Menu.Ai.ForceUnleashFuryCommand();
                    continue;
                }
            }

            // The batch is dropped after running so the next batch becomes the head checked by
            // StartNextStep.
            _aiSteps.RemoveAt(0);
        }

        /// <summary>
        /// Builds 18 steps: 0 popup, 1 opponent turn banner, 2 opponent equips 262, 3 pause, 4
        /// opponent attacks, 5 health hint, 6 opponent ends turn, 7 player banner, 8 move to space
        /// 3, 9 move hint, 10 equip 391, 11 attack, 12 end turn, 13 opponent banner, 14 opponent
        /// ends turn, 15 banner, 16 tap hint, 17 end of game.
        /// </summary>
        private void InitializeMission1()
        {
            _contextualHelp = _contextualHelp.Add(ContextualHelp.AdditionalCardInfo);
            _contextualHelp = _contextualHelp.Add(ContextualHelp.Crush);

            // Player1 starts on space 1 and Player2 on space 4.
            _initialPosition[0] = 1;
            _initialPosition[1] = 4;
            _arena = EArena.Jungle;
            _overridenPlayerMovePoints = 3;
            _forceCameraZoomOnHit = true;

            // Starts with the whole combat HUD hidden; later steps reveal the move counters at
            // step 8, the end-turn button at step 12 and the turn indicator at step 17.
            _initialHiddenElements = _initialHiddenElements
                 .Add(HudElements.PlayerStanceSlot)
                 .Add(HudElements.PlayerItemSlot)
                 .Add(HudElements.PlayerFuryArea)
                 .Add(HudElements.PlayerMove)
                 .Add(HudElements.OpponentStanceSlot)
                 .Add(HudElements.OpponentItemSlot)
                 .Add(HudElements.OpponentFuryArea)
                 .Add(HudElements.OpponentMove)
                 .Add(HudElements.Fight)
                 .Add(HudElements.PlayerTurn)
                 .Add(HudElements.EndTurnButton)
                 .Add(HudElements.OptionsButton);

            // Each deck gets the same four cards twice, eight AddCard calls per deck.
            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // hamburger it
            _decks[0].Cards.AddCard(161, 1); // yoga mat
            _decks[0].Cards.AddCard(195, 1); // pedometer
            _decks[0].Cards.AddCard(137, 1); // cardboard box

            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // hamburger it
            _decks[0].Cards.AddCard(161, 1); // yoga mat
            _decks[0].Cards.AddCard(195, 1); // pedometer
            _decks[0].Cards.AddCard(137, 1); // cardboard box

            _decks[1].Cards.AddCard(262, 1); // sword
            _decks[1].Cards.AddCard(137, 1); // cardboard box
            _decks[1].Cards.AddCard(185, 1, CardAlternateRarity.Regular); // bear bite
            _decks[1].Cards.AddCard(396, 1, CardAlternateRarity.Regular); // fury: i won't be a loser

            _decks[1].Cards.AddCard(262, 1); // sword
            _decks[1].Cards.AddCard(137, 1); // cardboard box
            _decks[1].Cards.AddCard(185, 1, CardAlternateRarity.Regular); // bear bite
            _decks[1].Cards.AddCard(396, 1, CardAlternateRarity.Regular); // fury: i won't be a loser

            // Step 0 waits for the popup to be dismissed and disables player interaction until the
            // final step turns it back on.
            var step = AddStep(new DismissPopupTutorialCondition());

            step.Actions.Add(new DisplayPopupTutorialAction
            {
                TitleId = StringID.TUTO_M01_TITLE,
                ContentId = StringID.TUTO_M01_01
            });
            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = false
            });

            // LocalPlayer false matches the session override that makes Player2 start in this
            // mission.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = false
            });

            // Step 2 ends when the opponent has card 262 in its weapon slot; the AI batch bound to
            // this index moves to space 2 and plays hand index 0, which satisfies it.
            step = AddStep(new CardInSlotTutorialCondition
            {
                CardId = 262,
                Player = PlayerType.Opponent,
                Slot = SlotType.Weapon
            });
            // IndexOf on the step just added gives its position, here 2, so the AI batch fires
            // when StartNextStep enters that step.
            var aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new MoveTutorialAiAction
            {
                Space = 2
            });
            aiStep.Actions.Add(new PlayCardTutorialAiAction
            {
                IndexInHand = 0
            });

            // The returned step is not needed because this step has no actions, only a 0.8 second
            // wait.
            AddStep(new WaitForSecondsTutorialCondition
            {
                Seconds = 0.8f
            });

            // Step 4 waits for an attack, which the AI batch at the same index triggers by
            // activating card 262.
            step = AddStep(new LaunchAttackTutorialCondition());
            aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new ActivateCardTutorialAiAction
            {
                CardId = 262
            });

            // Step 5 shows a text, glows and pulses the player's health points until the player
            // taps anywhere.
            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M01_02
            });
            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.PlayerHealthPoints,
                Visibility = true
            });
            step.Actions.Add(new MakeHudElementsPulseTutorialAction
            {
                Elements = HudElements.PlayerHealthPoints,
                Pulse = true
            });

            // Step 6 turns off the glow and pulse started in step 5 and waits for Player2 to end
            // its turn, which the AI batch below forces.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player2
            });
            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.PlayerHealthPoints,
                Visibility = false
            });
            step.Actions.Add(new MakeHudElementsPulseTutorialAction
            {
                Elements = HudElements.PlayerHealthPoints,
                Pulse = false
            });

            aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new EndTurnTutorialAiAction());

            // Step 7 plays another turn banner with LocalPlayer false.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = false
            });

            // Step 8 reveals both move counters, which start hidden, and shows a hand gesture from
            // 0 to 3 while waiting for the player to reach space 3.
            step = AddStep(new MovePlayerOnBoardSpaceTutorialCondition
            {
                Space = 3
            });

            step.Actions.Add(new ShowHandInputOnBoardTutorialAction
            {
                From = 0,
                To = 3,
                HandOrigin = ScreenPosition.BottomCenter,
                HandSpeed = 140,
                TextId = StringID.TUTO_M01_MOVE
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.PlayerMove | HudElements.OpponentMove,
                Visibility = true
            });

            // Step 9 glows and pulses the move counters revealed in step 8 and waits for a tap.
            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.PlayerMove | HudElements.OpponentMove,
                Visibility = true
            });
            step.Actions.Add(new MakeHudElementsPulseTutorialAction
            {
                Elements = HudElements.PlayerMove | HudElements.OpponentMove,
                Pulse = true
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M01_03
            });

            // Step 10 clears step 9's glow and pulse, enables hand interaction only, and points at
            // card 391 until the player has it in the weapon slot.
            step = AddStep(new CardInSlotTutorialCondition
            {
                CardId = 391,
                Player = PlayerType.Player,
                Slot = SlotType.Weapon
            });
            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.PlayerMove | HudElements.OpponentMove,
                Visibility = false
            });
            step.Actions.Add(new MakeHudElementsPulseTutorialAction
            {
                Elements = HudElements.PlayerMove | HudElements.OpponentMove,
                Pulse = false
            });
            step.Actions.Add(new ChangePlayerHandInteractionEnabilityTutorialAction
            {
                Enabled = true
            });
            step.Actions.Add(new ShowHandInputOnCardInHandTutorialAction
            {
                CardId = 391,
                HandOrigin = ScreenPosition.BottomCenter,
                HandSpeed = 140,
                TextId = StringID.TUTO_M01_EQUIP
            });
                       
            // Step 11 points at the weapon slot and ends when an attack is launched.
            step = AddStep(new LaunchAttackTutorialCondition());
            step.Actions.Add(new ShowHandInputOnSlotTutorialAction
            {
                TargetSlot = SlotType.Weapon,
                HandOrigin = ScreenPosition.TopCenter,
                HandSpeed = 100,
                TextId = StringID.TUTO_M01_USE
            });

            // Step 12 reveals the end-turn button, hidden since the start, and shows a 3 second
            // contextual rule until Player1 ends the turn.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player1
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = true
            });

            step.Actions.Add(new DisplayContextualRuleTutorialAction
            {
                TextId = StringID.CONTEXTUAL_RULE_GAME_PLAY_EQUIPMENT_ONCE,
                Duration = 3
            });

            // Step 13 plays a banner with LocalPlayer true.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = true
            });

            // Step 14's AI batch moves the opponent to space 0 and ends its turn, which completes
            // this step's own condition.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player2
            });
            aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new MoveTutorialAiAction
            {
                Space = 0
            });
            aiStep.Actions.Add(new EndTurnTutorialAiAction());

            // Step 15 plays a banner with LocalPlayer false.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = false
            });

            // Step 16 shows a final text and waits for a tap.
            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M01_04
            });

            // Step 17 waits for the game to end, reveals the turn indicator and gives interaction
            // back to the player.
            step = AddStep(new EndGameTutorialCondition());
            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.PlayerTurn,
                Visibility = true
            });
            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = true
            });

            // Set to 17, the last step, so HasAutonomousAi only turns true for the free play that
            // ends the mission.
            _freeAiStepIdx = _steps.IndexOf(step);
        }

        /// <summary>
        /// Builds 9 steps: 0 popup, 1 and 2 text taps, 3 player banner, 4 player ends turn, 5 text
        /// tap, 6 opponent ends turn, 7 player banner, 8 end of game.
        /// </summary>
        private void InitializeMission2()
        {
            // Player1 starts on space 1 and Player2 on space 7.
            _initialPosition[0] = 1;
            _initialPosition[1] = 7;
            _arena = EArena.Jungle;
            _overridenPlayerMovePoints = 4;

            // Unlike mission 1, the stance slots and move counters stay visible from the start.
            _initialHiddenElements = _initialHiddenElements
                 .Add(HudElements.PlayerItemSlot)
                 .Add(HudElements.PlayerFuryArea)
                 .Add(HudElements.OpponentItemSlot)
                 .Add(HudElements.OpponentFuryArea)
                 .Add(HudElements.Fight)
                 .Add(HudElements.PlayerTurn)
                 .Add(HudElements.EndTurnButton)
                 .Add(HudElements.OptionsButton);

            // Player1
            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // burger
            _decks[0].Cards.AddCard(159, 1); // sandglass
            _decks[0].Cards.AddCard(230, 1, CardAlternateRarity.Regular); // napalm scud
            _decks[0].Cards.AddCard(137, 1); // cardbox

            _decks[0].Cards.AddCard(158, 1); // gas mask
            _decks[0].Cards.AddCard(195, 1); // pedometer
            _decks[0].Cards.AddCard(159, 1); // sandglass
            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // burger

            _decks[0].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce
            _decks[0].Cards.AddCard(158, 1); // gas mask
            _decks[0].Cards.AddCard(230, 1, CardAlternateRarity.Regular); // napalm scud
            _decks[0].Cards.AddCard(195, 1); // pedometer

            _decks[0].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce
            _decks[0].Cards.AddCard(137, 1); // cardbox
            
            // Player2
            _decks[1].Cards.AddCard(262, 1); // sword
            _decks[1].Cards.AddCard(226, 1); // fryingpan
            _decks[1].Cards.AddCard(135, 1, CardAlternateRarity.Regular); // stink bomb
            _decks[1].Cards.AddCard(159, 1); // sandglass

            _decks[1].Cards.AddCard(137, 1, CardAlternateRarity.Regular); // cardbox
            _decks[1].Cards.AddCard(396, 1, CardAlternateRarity.Regular); // i won't be a loser
            _decks[1].Cards.AddCard(159, 1); // sandglass
            _decks[1].Cards.AddCard(135, 1, CardAlternateRarity.Regular); // stink bomb

            _decks[1].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce
            _decks[1].Cards.AddCard(226, 1); // fryingpan
            _decks[1].Cards.AddCard(396, 1, CardAlternateRarity.Regular); // fury: i won't be a loser
            _decks[1].Cards.AddCard(262, 1); // sword

            _decks[1].Cards.AddCard(137, 1, CardAlternateRarity.Regular); // cardbox
            _decks[1].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce

            // Step 0 waits for the popup to be dismissed and disables player interaction.
            var step = AddStep(new DismissPopupTutorialCondition());

            step.Actions.Add(new DisplayPopupTutorialAction
            {
                TitleId = StringID.TUTO_M02_TITLE,
                ContentId = StringID.TUTO_M02_01
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = false
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M02_02
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M02_03
            });
 
            // Step 3 plays the player's turn banner and enables interaction again, matching the
            // override that makes Player1 start.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());

            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = true
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = true
            });

            // Step 4 waits for Player1 to end the turn; its return value is not kept.
            AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player1
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = true
            });

            // Step 5 shows a text until a tap.
            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M02_04
            });

            // Step 6 waits for Player2 to end its turn; no batch forces individual moves here.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player2
            });

            // Set to 6 before the AI batch is bound to the same index, so from this step on
            // HasAutonomousAi is true.
            _freeAiStepIdx = _steps.IndexOf(step);

            // The batch at step 6 only calls Menu.ActivateAi, leaving the opponent's turn to the
            // AI.
            var aiStep = AddAiStep(_freeAiStepIdx);
            aiStep.Actions.Add(new ForceAiActivationAiAction());
            
            // Step 7 plays the player's banner and hides the end-turn button.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());

            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = true
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = false
            });

            // Step 8 waits for the game to end and reveals the turn indicator and end-turn button
            // together.
            step = AddStep(new EndGameTutorialCondition());

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.PlayerTurn | HudElements.EndTurnButton,
                Visibility = true
            });
        }

        /// <summary>
        /// Builds 16 steps; AI batches fire at steps 6, 10 and 14, and step 15 waits for the end of
        /// the game.
        /// </summary>
        private void InitializeMission3()
        {
            // Adds fury help on top of whatever flags _contextualHelp already holds.
            _contextualHelp = _contextualHelp.Add(ContextualHelp.FuryEffect);

            // Same spaces as mission 2: Player1 on 1 and Player2 on 7.
            _initialPosition[0] = 1;
            _initialPosition[1] = 7;
            _arena = EArena.Statue;
            _overridenPlayerMovePoints = 5;

            // Only the fight display, end-turn button, turn indicator and options button start
            // hidden; the item slots and fury areas are visible.
            _initialHiddenElements = _initialHiddenElements
                 .Add(HudElements.Fight)
                 .Add(HudElements.EndTurnButton)
                 .Add(HudElements.PlayerTurn)
                 .Add(HudElements.OptionsButton);

            // Player1
            _decks[0].Cards.AddCard(195, 1); // pedometer
            _decks[0].Cards.AddCard(232, 1, CardAlternateRarity.Regular); // mapmaker
            _decks[0].Cards.AddCard(230, 1, CardAlternateRarity.Regular); // napalm scud
            _decks[0].Cards.AddCard(233, 1); // mirror


            _decks[0].Cards.AddCard(161, 1); // yoga mat
            _decks[0].Cards.AddCard(137, 1); // cardbox
            _decks[0].Cards.AddCard(131, 1, CardAlternateRarity.Regular); // anxiolytic
            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // burger

            _decks[0].Cards.AddCard(158, 1); // gas mask
            _decks[0].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce
            _decks[0].Cards.AddCard(195, 1); // pedometer
            _decks[0].Cards.AddCard(232, 1, CardAlternateRarity.Regular); // mapmaker

            _decks[0].Cards.AddCard(230, 1, CardAlternateRarity.Regular); // napalm scud
            _decks[0].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // burger

            _decks[0].Cards.AddCard(137, 1); // cardbox
            _decks[0].Cards.AddCard(161, 1); // yoga mat
            _decks[0].Cards.AddCard(131, 1, CardAlternateRarity.Regular); // anxiolytic
            _decks[0].Cards.AddCard(233, 1); // mirror


            _decks[0].Cards.AddCard(158, 1); // gas mask
            _decks[0].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce

            // Player2
            _decks[1].Cards.AddCard(135, 1, CardAlternateRarity.Regular); // stink bomb
            _decks[1].Cards.AddCard(391, 1, CardAlternateRarity.Regular); // burger
            _decks[1].Cards.AddCard(220, 1); // nuclear armament
            _decks[1].Cards.AddCard(226, 1); // fryingpan

            _decks[1].Cards.AddCard(159, 1); // sandglass
            _decks[1].Cards.AddCard(300, 1, CardAlternateRarity.Regular); // super soldier armor
            _decks[1].Cards.AddCard(137, 1); // cardbox
            _decks[1].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce

            _decks[1].Cards.AddCard(131, 1, CardAlternateRarity.Regular); // anxiolytic
            _decks[1].Cards.AddCard(161, 1); // yoga mat
            _decks[1].Cards.AddCard(262, 1); // sword
            _decks[1].Cards.AddCard(220, 1); // nuclear armament

            _decks[1].Cards.AddCard(226, 1); // fryingpan
            _decks[1].Cards.AddCard(137, 1); // cardbox
            _decks[1].Cards.AddCard(300, 1, CardAlternateRarity.Regular); // super soldier armor
            _decks[1].Cards.AddCard(392, 1, CardAlternateRarity.Regular); // awesomesauce

            _decks[1].Cards.AddCard(135, 1, CardAlternateRarity.Regular); // stink bomb
            _decks[1].Cards.AddCard(131, 1, CardAlternateRarity.Regular); // anxiolytic
            _decks[1].Cards.AddCard(159, 1); // sandglass
            _decks[1].Cards.AddCard(161, 1); // yoga mat

            // Step 0 waits for the popup to be dismissed and disables player interaction.
            var step = AddStep(new DismissPopupTutorialCondition());
            step.Actions.Add(new DisplayPopupTutorialAction
            {
                TitleId = StringID.TUTO_M03_TITLE,
                ContentId = StringID.TUTO_M03_01
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = false
            });

            // Step 1 plays the player's banner, then steps 2 and 3 show texts until taps.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = true
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M03_02
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M03_03
            });

            // Step 4 enables interaction and reveals the end-turn button until Player1 ends the
            // turn.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player1
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = true
            });
            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = true
            });

            // Step 5 plays the opponent's banner and disables player interaction during its turn.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());
            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = false
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = false
            });

            // Step 6 ends when Player2 ends its turn; the batch at this index plays hand index 2
            // and then ends the turn.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player2
            });

            var aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new PlayCardTutorialAiAction
            {
                IndexInHand = 2
            });
            aiStep.Actions.Add(new EndTurnTutorialAiAction());

            // Step 7 plays the player's banner and hides the end-turn button, which step 8 shows
            // again along with enabling interaction.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());

            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = true
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = false
            });

            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player1
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = true
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.EndTurnButton,
                Visibility = true
            });

            // Step 9 plays the opponent's banner and disables interaction again.
            step = AddStep(new PlayerTurnAnimationEndedTutorialCondition());

            step.Actions.Add(new LaunchPlayerTurnAnimationTutorialAction
            {
                LocalPlayer = false
            });

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = false
            });

            // Step 10 ends when the opponent has card 135 in its weapon slot; the batch at this
            // index plays hand index 1 and then index 0.
            step = AddStep(new CardInSlotTutorialCondition
            {
                CardId = 135,
                Player = PlayerType.Opponent,
                Slot = SlotType.Weapon
            });

            aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new PlayCardTutorialAiAction
            {
                IndexInHand = 1
            });

            aiStep.Actions.Add(new PlayCardTutorialAiAction
            {
                IndexInHand = 0
            });

            // Step 11 glows the opponent's fury area, which step 14 switches off; steps 12 and 13
            // show further texts until taps.
            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M03_04
            });

            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.OpponentFuryArea,
                Visibility = true
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M03_05
            });

            step = AddStep(new TapTutorialCondition
            {
                TapType = TapType.Anywhere
            });
            step.Actions.Add(new DisplayTextTutorialAction
            {
                TextBoxPosition = ScreenPosition.TopCenter,
                TextId = StringID.TUTO_M03_06
            });

            // Step 14 ends when Player2 ends its turn, done by the last item in this index's
            // batch.
            step = AddStep(new EndTurnTutorialCondition
            {
                Player = ActorType.Player2
            });

            step.Actions.Add(new ApplyGlowOnHudElementsTutorialAction
            {
                Elements = HudElements.OpponentFuryArea,
                Visibility = false
            });

            // The order matters because the batch runs top to bottom: fury, then card 391, then
            // end turn.
            aiStep = AddAiStep(_steps.IndexOf(step));
            aiStep.Actions.Add(new UnleashFuryTutorialAiAction());
            aiStep.Actions.Add(new ActivateCardTutorialAiAction
            {
                CardId = 391
            });
            aiStep.Actions.Add(new EndTurnTutorialAiAction());

            // Step 15 gives interaction back and reveals the turn indicator.
            step = AddStep(new EndGameTutorialCondition());

            step.Actions.Add(new ChangePlayerInteractionEnabilityTutorialAction
            {
                Enabled = true
            });

            step.Actions.Add(new ChangeHudElementsVisibilityTutorialAction
            {
                Elements = HudElements.PlayerTurn,
                Visibility = true
            });

            // Set to 15, the final step, so the AI plays freely only during the closing fight.
            _freeAiStepIdx = _steps.IndexOf(step);
        }

        /// <summary>
        /// Every step is created with exactly one end condition and appended, so its index equals
        /// the step count before the call.
        /// </summary>
        private MissionStep AddStep(TutorialCondition endCondition)
        {
            var result = new MissionStep();

            result.EndConditions.Add(endCondition);
            _steps.Add(result);

            return result;
        }

        /// <summary>
        /// The step index is stored as given; StartNextStep compares it with the current step to
        /// fire the batch.
        /// </summary>
        private AiMissionStep AddAiStep(int stepId)
        {
            var result = new AiMissionStep();

            result.StepId = stepId;
            _aiSteps.Add(result);

            return result;
        }

        /// <summary>
        /// The hand is forced to size 1, hit points to 15 against 5, and Player2 starts, which is
        /// why step 1 plays the opponent's banner.
        /// </summary>
        private void HackGameLogicForMission1()
        {
            _gameSession.ForceHandSize(1);
            _gameSession.ForceCharacterHitPoints(ActorType.Player1, 15);
            _gameSession.ForceCharacterHitPoints(ActorType.Player2, 5);
            _gameSession.ForceStarterPlayer(ActorType.Player2);
        }

        /// <summary>
        /// Hit points are 15 against 10 and Player1 starts.
        /// </summary>
        private void HackGameLogicForMission2()
        {
            _gameSession.ForceCharacterHitPoints(ActorType.Player1, 15);
            _gameSession.ForceCharacterHitPoints(ActorType.Player2, 10);
            _gameSession.ForceStarterPlayer(ActorType.Player1);
        }

        /// <summary>
        /// Same hit points and starter as mission 2, plus furies 334 and 335 forced on every game
        /// session through Menu.
        /// </summary>
        private void HackGameLogicForMission3()
        {
            _gameSession.ForceCharacterHitPoints(ActorType.Player1, 15);
            _gameSession.ForceCharacterHitPoints(ActorType.Player2, 10);
            _gameSession.ForceStarterPlayer(ActorType.Player1);
            Menu.ForceFuriesOnAllGameSessions(334, 335);
        }

        /// <summary>
        /// Copies the delegate to a local before the null check so a handler removed between the
        /// check and the call cannot cause a null invocation; the other two raisers follow the same
        /// pattern.
        /// </summary>
        private void OnMissionStarted(MissionStartedEventArgs args)
        {
            var ev = MissionStarted;
            if (ev != null)
            {
                ev(this, args);
            }
        }

        private void OnMissionCompleted(MissionCompletedEventArgs args)
        {
            var ev = MissionCompleted;
            if (ev != null)
            {
                ev(this, args);
            }
        }

        private void OnStepStarted(StepStartedArgs args)
        {
            var ev = StepStarted;
            if (ev != null)
            {
                ev(this, args);
            }
        }
    }
}
