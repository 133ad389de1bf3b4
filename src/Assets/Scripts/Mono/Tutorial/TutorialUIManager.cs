/*
 * Runs the in-game tutorial layer over a game session: each tutorial step's actions are applied to
 * the HUD, arena and cards, and the step's end conditions are tracked until all are met. When a
 * step starts, StepStartedHandler dispatches every action to a typed handler and records every
 * known end condition in _remainingConditions, keyed by condition type. Input, animation and
 * game-session events remove conditions as they are satisfied, and Update starts the next step
 * once none remain. Awake gathers the scene objects, Start prepares the mission and requests the
 * first step, and MissionCompletedHandler ends the session or offers a retry after a defeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Tutorial
{
    public class TutorialUIManager : MonoBehaviour
    {
        /// <summary>
        /// Raised when the session should end: after a win, after a loss when the tutorial was
        /// already finished once, or from either button of the defeat popup. It is created in
        /// Awake, so listeners can only attach after Awake has run.
        /// </summary>
        public UnityEvent RequestEndSessionEvent { get; private set; }

        /// <summary>
        /// Canvas instance created from _tutorialHUDPrefab; it hosts the text box, the guiding hand
        /// and the highlights.
        /// </summary>
        private TutorialHUD _tutorialHUDInst;
        private SessionHUD _sessionHUD;
        private SessionArena _sessionArena;
        private SessionCards _sessionCards;
        private GameSession _gameSession;
        /// <summary>
        /// Offset added to a board tile's world position before it is projected into HUD space to
        /// place the hand.
        /// </summary>
        [SerializeField] private UnityEngine.Vector3 _handDecalFromGroundTile = UnityEngine.Vector3.zero;
        /// <summary>
        /// Offset added to a hand card's world position to get the end point of the hand's swipe,
        /// which starts on the card itself.
        /// </summary>
        [SerializeField] private UnityEngine.Vector3 _handDecalFromHandCard = UnityEngine.Vector3.zero;
        /// <summary>
        /// Offset added directly to a slot's position, with no camera conversion, to get the end
        /// point of the hand's swipe.
        /// </summary>
        [SerializeField] private UnityEngine.Vector3 _handDecalFromSlot = UnityEngine.Vector3.zero;

        [SerializeField] private TutorialHUD _tutorialHUDPrefab;
        [SerializeField] private AdditionalCardInfo _additionalCardInfoPrefab;

        /// <summary>
        /// TextMeshPro rich-text wrapper that renders the challenge text bold and white; {0}
        /// receives the localized string.
        /// </summary>
        private const string ChallengeFormatTextBase = "<b><color=white>{0}</color></b>";
        /// <summary>
        /// Camera of the session HUD, used as the target space when converting world positions in
        /// ComputeScreenPos.
        /// </summary>
        private Camera _hudCamera;
        /// <summary>
        /// Cleared when a card-in-slot condition is satisfied; while it is set but no longer
        /// zoomed, a tap is forwarded as a card tap.
        /// </summary>
        private GraphicCard3d _zoomedCard;
        /// <summary>
        /// At most one paused graphic event is held; pausing another replaces the reference, and
        /// resuming clears it.
        /// </summary>
        private GraphicEvent _pausedGraphicEvent;
        /// <summary>
        /// Element highlighted outside any step action; it is unlit when the player closes the last
        /// text box.
        /// </summary>
        private UnityEngine.Transform _freeHighlightedElement;
        /// <summary>
        /// Last interaction state requested by a tutorial action; hand cards that finish
        /// initializing later adopt it.
        /// </summary>
        private bool _canPlayerInteract;
        private AdditionalCardInfo _additionalCardInfoInst;
        /// <summary>
        /// Popup data saved from a DisplayPopup action and shown once, when the game-started event
        /// arrives.
        /// </summary>
        private DisplayPopupTutorialAction _startingMissionPopupData;
        /// <summary>
        /// One-shot flags: each explanation text is shown the first time its card event happens,
        /// then the flag is cleared.
        /// </summary>
        private bool _explainNextCrush;
        private bool _explainNextRuse;

        /// <summary>
        /// Set when the tutorial reports the mission complete; from then on Update stops checking
        /// conditions.
        /// </summary>
        private bool _missionCompleted;
        /// <summary>
        /// Set from the game result in GameEndedHandler, so it only counts if the game-ended event
        /// arrives before mission completion.
        /// </summary>
        private bool _missionSuccess;
        /// <summary>
        /// Snapshot taken in Awake; the retry button changes the profile value, but this copy stays
        /// as it was for this session.
        /// </summary>
        private bool _hadFinishedTutorialOnce;
        /// <summary>
        /// True while the guiding hand is shown; the touch handlers re-show the hand after a touch
        /// only while this is set.
        /// </summary>
        private bool _handActive;

        private void Awake()
        {
            // Must be assigned here, because Unity calls OnEnable right after Awake and OnEnable
            // registers handlers on this session.
            _gameSession = Menu.ClientGameSession;
            RequestEndSessionEvent = new UnityEvent();
            // The tutorial HUD must exist before GetSessionHUD, which sets its canvas camera and
            // position.
            InitTutorialHUD();
            GetSessionHUD();
            GetSessionArena();
            GetSessionCards();
            // Both handler tables are filled before any step can start, so the first StepStarted
            // event finds its handlers.
            RegisterActionsHandlers();
            RegisterConditionsHandlers();

            // Explanation and mission flags start cleared; InitMission then turns the crush and
            // ruse flags on or off from the mission arguments.
            _explainNextCrush = false;
            _missionCompleted = false;
            _missionSuccess = false;
            _canPlayerInteract = false;
            _handActive = false;
            // Read once; later profile changes by the retry button do not affect this instance.
            _hadFinishedTutorialOnce = Menu.ClientProfileSession.HasFinishedTutorialOnce;
        }

        private void Start()
        {
            // The mission is set up first so that hidden elements, removed slots and tooltips are
            // in place before the first step's actions run.
            InitMission();

            // Requests the first step; its StepStarted event fills _remainingConditions through
            // StepStartedHandler.
            Menu.Tutorial.StartNextStep();
        }

        private void Update()
        {
            // NOTE: Could have made it an event based mechanism, but it would have
            // been too cumbersome with all these underlying events that are sent to us without 
            // knowing at start up if we got them.
            if (_missionCompleted) return;

            // Polled each frame instead of reacting to each removal, so a step whose conditions
            // are all met, or that has none, is advanced on the next frame.
            CheckRemainingConditions();
        }

        #region Subscriptions
        private void OnEnable()
        {
            // Input and hand-card events are always listened to while enabled; they drive
            // tooltips, card info and hand-card interactivity.
            InputEventsHandler.SlotDown += SlotDownHandler;
            InputEventsHandler.SlotUp += SlotUpHandler;
            InputEventsHandler.CardEntered += CardEnteredHandler;
            InputEventsHandler.CardUnselected += CardUnselectedHandler;
            AnimationEventsHandler.HandCardInitialized += HandCardInitializedHandler;

            // TouchManager
            TouchScript.TouchManager.Instance.TouchesEnded += TouchesEndedHandler;

            // Tuto subscriptions
            Menu.Tutorial.StepStarted += StepStartedHandler;
            // Mission completion decides between ending the session and showing the defeat popup.
            Menu.Tutorial.MissionCompleted += MissionCompletedHandler;
            // Always-on card-played listener for tooltips and one-shot explanations; the on-demand
            // listener for the hand is registered separately.
            _gameSession.RegisterCardPlayedHandler(CardPlayedHandler);

            // Starting popup
            _gameSession.RegisterGameStartedHandler(GameStartedHandler);
            // The game start and end handlers unregister themselves after firing once; OnDestroy
            // also removes them in case they never fired.
            _gameSession.RegisterGameEndedHandler(GameEndedHandler);
        }

        /// <summary>
        /// Mirrors OnEnable, with null checks for the touch manager and the tutorial, which may
        /// already be gone during teardown.
        /// </summary>
        private void OnDisable()
        {
            InputEventsHandler.SlotDown -= SlotDownHandler;
            InputEventsHandler.SlotUp -= SlotUpHandler;
            InputEventsHandler.CardEntered -= CardEnteredHandler;
            InputEventsHandler.CardUnselected -= CardUnselectedHandler;
            AnimationEventsHandler.HandCardInitialized -= HandCardInitializedHandler;

            // TouchManager
            TouchScript.ITouchManager touchManager = TouchScript.TouchManager.Instance;
            // The touch manager instance can be null here, so the removal is guarded.
            if (touchManager != null)
            {
                touchManager.TouchesEnded -= TouchesEndedHandler;
            }

            // The tutorial may already have been cleared, so unsubscribing is guarded.
            if (Menu.Tutorial != null)
            {
                // Tuto unsubscriptions
                Menu.Tutorial.StepStarted -= StepStartedHandler;
                Menu.Tutorial.MissionCompleted -= MissionCompletedHandler;
            }

            _gameSession.UnregisterCardPlayedHandler(CardPlayedHandler);
        }

        /// <summary>
        /// Removes animation handlers that step conditions subscribe at runtime; removing a
        /// delegate that is not subscribed has no effect, so every one can be removed
        /// unconditionally.
        /// </summary>
        private void OnDestroy()
        {
            // Unsubscribe any remaining animation handler:
            AnimationEventsHandler.RabbidMoveAnimationEnded -= RabbidMoveEndedHandler;
            AnimationEventsHandler.AttackSequenceAnimationStarted -= AttackSequenceAnimationStartedHandler;
            AnimationEventsHandler.AttackSequenceAnimationEnded -= AttackSequenceAnimationEndedHandler;
            AnimationEventsHandler.PlayerEndTurnAnimationEnded -= PlayerEndTurnAnimationEndedHandler;
            AnimationEventsHandler.OpponentCardZoomEnded -= OpponentCardZoomEndedHandler;
            AnimationEventsHandler.CardPlayedAnimationEnded -= CardPlayedAnimationEndedHandler;
            AnimationEventsHandler.FuryAnimationEnded -= FirstFuryAnimationEnded;
            
            //Starting Popup
            _gameSession.UnregisterGameEndedHandler(GameEndedHandler);
            // Both handlers remove themselves after their event fires, so these calls only matter
            // when the event never fired.
            _gameSession.UnregisterGameStartedHandler(GameStartedHandler);
        }

        #endregion


        #region Init

        private void InitTutorialHUD()
        {
            // The prefab must be assigned: without it _tutorialHUDInst stays null, and
            // GetSessionHUD reads its Canvas right after.
            if (_tutorialHUDPrefab != null)
            {
                _tutorialHUDInst = Instantiate(_tutorialHUDPrefab);
            }
            else
            {
                UnityEngine.Debug.LogError("TutorialUIManager :: Tutorial HUD Prefab not set!");
            }
        }

        /// <summary>
        /// Uses the first SessionHUD found in the scene; its front camera becomes both the
        /// conversion camera and the tutorial canvas camera.
        /// </summary>
        private void GetSessionHUD()
        {
            _sessionHUD = FindObjectOfType<SessionHUD>();
            _hudCamera = _sessionHUD.ScenesObjects.HudFrontCamera;

            Canvas canvas = _tutorialHUDInst.GetComponent<Canvas>();
            // Rendering the tutorial canvas with the HUD front camera keeps it in the same space
            // as the HUD elements it highlights.
            canvas.worldCamera = _sessionHUD.ScenesObjects.HudFrontCamera;
            _tutorialHUDInst.transform.localPosition = UnityEngine.Vector3.zero;
        }

        private void GetSessionArena()
        {
            // Looked up once; arena tiles, turn panel and fight panel come from this object.
            _sessionArena = FindObjectOfType<SessionArena>();
        }

        private void GetSessionCards()
        {
            _sessionCards = FindObjectOfType<SessionCards>();
        }

        /// <summary>
        /// Applies the mission-wide setup from the arguments the menu stored for this mission,
        /// before any step runs.
        /// </summary>
        private void InitMission()
        {
            // Holds the hidden HUD elements, the mission number and the flags for contextual help.
            MissionStartedEventArgs args = Menu.CurrentTutorialMissionStartedArgs;

            // Hide the unused HUD elements
            DisplayHudElements(args.HiddenHudElements, false);

            // Manage special hidden slots
            HandleSpecialHiddenSlot(args.HiddenHudElements);

            // The mission number is writen inside the story experience point box
            _tutorialHUDInst.InitTextBoxTitle(args.MissionNumber);


            // Each contextual help flag is read from the mission's flag set; crush and ruse are
            // explained once each, on the first matching card played.
            _explainNextCrush = args.ContextualComments.Has(ContextualHelp.Crush);
            _explainNextRuse = args.ContextualComments.Has(ContextualHelp.Ruse);

            // Init AdditionalCardInfo if it must be showed
            if (args.ContextualComments.Has(ContextualHelp.AdditionalCardInfo))
            {
                // The card info panel is only created when the mission asks for it; every later
                // use checks _additionalCardInfoInst for null.
                _additionalCardInfoInst = Instantiate(_additionalCardInfoPrefab);
                _additionalCardInfoInst.Hide();
            }

            // Prepare fury effect explication
            if (args.ContextualComments.Has(ContextualHelp.FuryEffect))
            {
                // With fury explanation on, the first fury animation shows a rule text and then
                // unsubscribes; otherwise the avatar long-press tooltips are turned off.
                AnimationEventsHandler.FuryAnimationEnded += FirstFuryAnimationEnded;
            }
            else
            {
                // Each avatar's long-press trigger is disabled only if that component exists on
                // the image.
                LongPressEventTrigger longPressTrigger = _sessionHUD.AvatarZone.PlayerAvatarImage.GetComponent<LongPressEventTrigger>();
                if (longPressTrigger != null)
                {
                    longPressTrigger.enabled = false;
                }

                longPressTrigger = _sessionHUD.AvatarZone.OpponentAvatarImage.GetComponent<LongPressEventTrigger>();
                if (longPressTrigger != null)
                {
                    longPressTrigger.enabled = false;
                }
            }

            // Prepare tooltips
            InitWoundPileLongPress();
            // Runs after HandleSpecialHiddenSlot, so slots removed from the lists get no
            // long-press tooltip.
            InitSlotsLongPress();
        }

        private void InitWoundPileLongPress()
        {
            // Adds a new long-press trigger at runtime; a long press shows the discard pile
            // tooltip for 3 seconds.
            LongPressEventTrigger longPressTrigger = _sessionHUD.Buttons.WoundPileButton.gameObject.AddComponent<LongPressEventTrigger>();
            longPressTrigger.onLongPress.AddListener(WoundPileLongPressedHandler);
        }

        private void InitSlotsLongPress()
        {
            foreach (GraphicSlot playerSlot in _sessionHUD.Slots.PlayerSlotsList)
            {
                InitSlotLongPress(playerSlot);
            }

            foreach (GraphicSlot opponentSlot in _sessionHUD.Slots.OpponentSlotsList)
            {
                InitSlotLongPress(opponentSlot);
            }
        }

        private void InitSlotLongPress(GraphicSlot slot)
        {
            LongPressEventTrigger longPressTrigger = slot.gameObject.AddComponent<LongPressEventTrigger>();
            // The lambda captures the slot, so each trigger reports its own slot to
            // SlotLongPressedHandler.
            longPressTrigger.onLongPress.AddListener(() => SlotLongPressedHandler(slot));
        }

        #endregion

        #region Instructions Registration

        /// <summary>
        /// One handler per action type; an action whose exact type is not registered here is
        /// ignored when its step starts.
        /// </summary>
        private void RegisterActionsHandlers()
        {
            RegisterActionHandler<DisplayTextTutorialAction>(OnDisplayTextTutorialAction);
            RegisterActionHandler<DisplayContextualRuleTutorialAction>(OnDisplayContextualRuleTutorialAction);
            RegisterActionHandler<DisplayPopupTutorialAction>(OnDisplayPopupTutorialAction);
            RegisterActionHandler<ChangeHudElementsVisibilityTutorialAction>(OnDisplayHudElementsTutorialAction);
            RegisterActionHandler<LaunchPlayerTurnAnimationTutorialAction>(OnLaunchPlayerTurnAnimationTutorialAction);
            RegisterActionHandler<ApplyGlowOnHudElementsTutorialAction>(OnApplyGlowOnHudElementsTutorialAction);
            RegisterActionHandler<MakeHudElementsPulseTutorialAction>(OnMakeHudElementsPulseTutorialAction);
            RegisterActionHandler<ShowHandInputOnBoardTutorialAction>(OnShowHandInputOnBoardTutorialAction);
            RegisterActionHandler<ShowHandInputOnCardInHandTutorialAction>(OnShowHandInputOnCardInHandTutorialAction);
            RegisterActionHandler<ShowHandInputOnSlotTutorialAction>(OnShowHandInputOnSlotTutorialAction);
            RegisterActionHandler<ZoomOnCardTutorialAction>(OnZoomOnCardTutorialAction);
            RegisterActionHandler<UnzoomHandCardsTutorialAction>(OnUnzoomHandCardsTutorialAction);
            RegisterActionHandler<ChangePlayerInteractionEnabilityTutorialAction>(OnChangePlayerInteractionEnabilityTutorialAction);
            RegisterActionHandler<DisplayChallengeIndicatorTutorialAction>(OnDisplayChallengeIndicatorTutorialAction);
            RegisterActionHandler<ChangePlayerHandInteractionEnabilityTutorialAction>(OnChangePlayerHandInteractionEnabilityTutorialAction);
            RegisterActionHandler<ApplyGlowOnCardElementsTutorialAction>(OnApplyGlowOnCardElementsTutorialAction);
            RegisterActionHandler<PauseOnOpponentCardZoomTutorialAction>(OnPauseOnOpponentCardZoomTutorialAction);
            RegisterActionHandler<ResumeOpponentCardZoomTutorialAction>(OnResumeOpponentCardZoomTutorialAction);
        }

        /// <summary>
        /// Maps the exact runtime type of an action to a wrapper that casts it back to that type
        /// for the typed handler.
        /// </summary>
        private readonly Dictionary<Type, Action<TutorialAction>> _actionsHandlers = new Dictionary<Type, Action<TutorialAction>>();

        private void RegisterActionHandler<TAction>(Action<TAction> handler)
            where TAction : TutorialAction
        {
            // Dictionary.Add throws if the same action type is registered twice.
            _actionsHandlers.Add(typeof(TAction), tutorialAction => handler((TAction)tutorialAction));
        }

        /// <summary>
        /// A condition type must be registered here to be tracked; a condition without a handler is
        /// never added to _remainingConditions and never holds a step back.
        /// </summary>
        private void RegisterConditionsHandlers()
        {
            RegisterConditionHandler<TapTutorialCondition>(AddTapTutorialCondition);
            RegisterConditionHandler<DismissPopupTutorialCondition>(AddDismissPopupTutorialCondition);
            RegisterConditionHandler<WaitForSecondsTutorialCondition>(AddWaitForSecondsTutorialCondition);
            RegisterConditionHandler<PlayerTurnAnimationEndedTutorialCondition>(AddPlayerTurnAnimationEndedTutorialCondition);
            RegisterConditionHandler<MovePlayerOnBoardSpaceTutorialCondition>(AddMovePlayerOnBoardSpaceTutorialCondition);
            RegisterConditionHandler<LaunchAttackTutorialCondition>(AddLaunchAttackTutorialCondition);
            RegisterConditionHandler<EndTurnTutorialCondition>(AddEndTurnTutorialCondition);
            RegisterConditionHandler<CardInSlotTutorialCondition>(AddCardInSlotTutorialCondition);
            RegisterConditionHandler<OpponentCardZoomTutorialCondition>(AddOpponentCardZoomTutorialCondition);
            RegisterConditionHandler<EndGameTutorialCondition>(AddEndGameTutorialCondition);
        }

        private readonly Dictionary<Type, Action<TutorialCondition>> _conditionsHandlers = new Dictionary<Type, Action<TutorialCondition>>();

        private void RegisterConditionHandler<TCondition>(Action<TCondition> handler)
            where TCondition : TutorialCondition
        {
            // The wrapper casts to the registered type; the lookup is by exact runtime type, so
            // the cast matches.
            _conditionsHandlers.Add(typeof(TCondition), tutorialCondition => handler((TCondition)tutorialCondition));
        }

        #endregion

        #region Ui Related Handlers

        /// <summary>
        /// Event arguments that carry one tutorial action, read back through TutoAction.
        /// </summary>
        public class TutorialEventArgs : EventArgs
        {
            TutorialAction _tutorialAction;

            public TutorialEventArgs(TutorialAction action)
            {
                _tutorialAction = action;
            }

            public TutorialAction TutoAction
            {
                get { return _tutorialAction; }
            }
        }

        #endregion

        #region NewHandlers

        /// <summary>
        /// Runs all of a step's actions first, then records and arms its end conditions.
        /// </summary>
        private void StepStartedHandler(object sender, StepStartedArgs args)
        {
            foreach (TutorialAction tutorialAction in args.Step.Actions)
            {
                Action<TutorialAction> actionHandler;

                // Lookup uses GetType(), so a subclass of a registered action type has no handler
                // of its own and is skipped.
                if (_actionsHandlers.TryGetValue(tutorialAction.GetType(), out actionHandler))
                {
                    actionHandler(tutorialAction);
                }
            }

            foreach (TutorialCondition tutorialCondition in args.Step.EndConditions)
            {
                Action<TutorialCondition> conditionHandler;

                // Only conditions with a registered handler are recorded; the others are ignored
                // for this step.
                if (_conditionsHandlers.TryGetValue(tutorialCondition.GetType(), out conditionHandler))
                {
                    // Keyed by type, so only one condition of each type can be pending;
                    // Dictionary.Add throws if that type is already present.
                    _remainingConditions.Add(tutorialCondition.GetType(), tutorialCondition);
                    // The handler runs after the condition is recorded, so the events it
                    // subscribes can already find the condition.
                    conditionHandler(tutorialCondition);
                }
            }
        }

        private void SlotDownHandler(GraphicSlot graphicSlot)
        {
            // Empty slots do nothing here; their explanation is the long-press tooltip instead.
            if (graphicSlot.HoldsCard)
            {
                // The side is chosen by membership in the player slot list; any slot not in it is
                // treated as an opponent slot.
                bool isPlayerSlot = _sessionHUD.Slots.PlayerSlotsList.Contains(graphicSlot);
                GraphicCard3d card = _sessionCards.GetZoomedSlotCard(isPlayerSlot);
                // Reuses the card-hover path, so a held slot shows the same tooltip and card info
                // as a hovered card.
                CardEnteredHandler(card);
            }
        }

        private void SlotUpHandler(GraphicSlot graphicSlot)
        {
            // Releasing a slot hides tooltips and card info, just as unselecting a card does.
            CardUnselectedHandler(null);
        }

        private void CardEnteredHandler(GraphicCard3d card)
        {
            // The card's world position is projected with the cards' main camera to place the
            // tooltip on screen.
            var slotPosition = _sessionCards.MainCamera.WorldToScreenPoint(card.transform.position);
            // Returns whether a tooltip was actually displayed; this picks the size of the card
            // info panel below.
            bool tooltipShown = _sessionHUD.ShowToolTipForCard(card, slotPosition);

            if (_additionalCardInfoInst != null)
            {
                _additionalCardInfoInst.Show(card);

                // If a tooltip was shown, use a small version of the additional card info (without the description text)
                // to avoid hiding the tooltip
                if (tooltipShown)
                {
                    // Turns off the range area of the card info panel.
                    _additionalCardInfoInst.ActivateRangeArea(false);
                }
            }
        }

        private void CardUnselectedHandler(GraphicCard3d card)
        {
            _sessionHUD.HideToolTips();
            if (_additionalCardInfoInst != null)
            {
                _additionalCardInfoInst.Hide();
            }
        }

        private void HandCardInitializedHandler(GraphicCard3d card)
        {
            // Hand cards created after an interaction change follow the last requested state
            // instead of their default.
            card.EnableInteraction(_canPlayerInteract);
        }

        private void PopupDismissButtonHandler()
        {
            // Dismissing the popup satisfies a pending dismiss condition if there is one;
            // otherwise only the button changes below apply.
            DismissPopupTutorialCondition dismissPopupTutorialCondition = GetRemainingTutorialConditionOfType<DismissPopupTutorialCondition>();

            if (dismissPopupTutorialCondition != null)
            {
                RemoveRemainingTutorialCondition(dismissPopupTutorialCondition);
            }

            //Hacking the Slot Wound Pile highlight and the Player Fury highlight
            //Relevant when we play a mission with input disabled and popup behind
            _sessionHUD.Buttons.WoundPileButton.interactable = false;
            // Both buttons are made non-interactable after any dismissal, pending condition or
            // not.
            _sessionHUD.Fury.PlayerButton.interactable = false;
        }

        private void TouchesEndedHandler(object sender, TouchScript.TouchEventArgs e)
        {
            //Tap can happen on three cases : jump to next text, resume a long press card zoom, quit a zoomed card
            bool skippedText = false;

            //Jump to next text case (quit long press explication beforehand if there is an active long press tooltip)
            if (_tutorialHUDInst.IsTextBoxDisplayed())
            {
                // A tap during typing only completes the text; skippedText keeps this tap from
                // also satisfying a tap-anywhere condition.
                if (_tutorialHUDInst.IsTextBoxTyping())
                {
                    // Completes the text at once instead of closing it.
                    _tutorialHUDInst.SkipTextBox();
                    skippedText = true;
                }
                else if (_queuedTexts.Count == 0)
                {
                    // With nothing queued, the tap closes the text box, clears any free highlight
                    // and resumes an event paused for the explanation.
                    _tutorialHUDInst.HideTextBox();
                    if (_freeHighlightedElement != null)
                    {
                        _tutorialHUDInst.UnlightElement(_freeHighlightedElement);
                        _freeHighlightedElement = null;
                    }
                    // This is how an opponent card zoom paused by OpponentCardZoomEndedHandler
                    // continues after the player reads the text.
                    ResumePausedGraphicEvent();
                }
                else
                {
                    // Queued texts are shown in order, first in, first out, one per tap.
                    StringID textId = _queuedTexts[0];
                    _tutorialHUDInst.ShowTextBox(Strings.Get(textId), ScreenPosition.TopCenter);
                    _queuedTexts.RemoveAt(0);
                }
            }

            // Quit a zoomed card
            if (_zoomedCard != null && !_zoomedCard.IsZoomed())
            {
                // Forwards the tap as a card tap when a card is still referenced but no longer
                // zoomed.
                InputEventsHandler.OnCardTapped(_zoomedCard);
            }

            //Specific case for quit card zoom
            TapTutorialCondition tapTutorialCondition = GetRemainingTutorialConditionOfType<TapTutorialCondition>();

            // Only tap-anywhere conditions are met here, and not by a tap that just completed
            // typing, so the player sees the full text before the step can end.
            if (tapTutorialCondition != null && (tapTutorialCondition.TapType == TapType.Anywhere) && !skippedText)
            {
                RemoveRemainingTutorialCondition(tapTutorialCondition);
            }
        }

        private void TouchesBeganWithHandHandler(object sender, TouchScript.TouchEventArgs args)
        {
            // The guiding hand disappears while the finger is down so it does not cover the
            // gesture.
            _tutorialHUDInst.HideHand();
        }

        private void TouchesEndedWithHandHandler(object sender, TouchScript.TouchEventArgs args)
        {
            // The setup hand comes back after the touch only while a hand guide is active;
            // HideHand clears the flag and removes both touch handlers.
            if (_handActive)
            {
                _tutorialHUDInst.ShowSetupHand();
            }
        }

        private void RabbidMoveEndedHandler(GraphicEvent graphicEvent)
        {
            // The move event's arguments must be CharacterMovedArgs; anything else is logged and
            // ignored.
            var args = graphicEvent.Args as CharacterMovedArgs;

            if (args == null)
            {
                Debug.LogError("TutorialUIManager :: RabbodMoveEndedHandler - EventArgs type is invalid: " + graphicEvent.Args.GetType().Name);
                return;
            }

            MovePlayerOnBoardSpaceTutorialCondition movePlayerOnBoardSpaceTutorialCondition = GetRemainingTutorialConditionOfType<MovePlayerOnBoardSpaceTutorialCondition>();

            // The move counts only for the local player reaching the exact space named by the
            // condition; other moves leave it pending.
            if (movePlayerOnBoardSpaceTutorialCondition != null
                && movePlayerOnBoardSpaceTutorialCondition.Space == args.Destination
                && args.EventActor == ActorType.Player1)
            {
                RemoveRemainingTutorialCondition(movePlayerOnBoardSpaceTutorialCondition);
                // Unsubscribes once satisfied; a later move condition subscribes again through
                // AddMovePlayerOnBoardSpaceTutorialCondition.
                AnimationEventsHandler.RabbidMoveAnimationEnded -= RabbidMoveEndedHandler;
            }
        }

        private void HideTextBoxOnAttackStartedHandler(object sender, AttackStartedArgs args)
        {
            // Closes the challenge text as soon as an attack starts; CoHideTextBoxIn also closes
            // it after 4 seconds.
            _tutorialHUDInst.HideTextBox();
            // One-shot: unregisters itself at the first attack start.
            _gameSession.UnregisterAttackStartedHandler(HideTextBoxOnAttackStartedHandler);
        }

        private void AttackSequenceAnimationStartedHandler()
        {
            // Hide the hand when the attack animation sequence starts
            HideHand();
            // The start handler only hides the hand; the condition itself is removed by
            // AttackSequenceAnimationEndedHandler when the sequence ends.
            LaunchAttackTutorialCondition launchAttackTutorialCondition = GetRemainingTutorialConditionOfType<LaunchAttackTutorialCondition>();

            if (launchAttackTutorialCondition != null)
            {
                // Unsubscribes only while a launch-attack condition is pending; otherwise it stays
                // subscribed and keeps hiding the hand on each attack start.
                AnimationEventsHandler.AttackSequenceAnimationStarted -= AttackSequenceAnimationStartedHandler;
            }
        }

        private void AttackSequenceAnimationEndedHandler()
        {
            // Removal waits for the end of the attack animation, so the next step never starts
            // during the attack sequence.
            LaunchAttackTutorialCondition launchAttackTutorialCondition = GetRemainingTutorialConditionOfType<LaunchAttackTutorialCondition>();

            if (launchAttackTutorialCondition != null)
            {
                RemoveRemainingTutorialCondition(launchAttackTutorialCondition);
                AnimationEventsHandler.AttackSequenceAnimationEnded -= AttackSequenceAnimationEndedHandler;
            }
        }

        private void PlayerEndTurnAnimationEndedHandler(ActorType player)
        {
            EndTurnTutorialCondition endTurnTutorialCondition = GetRemainingTutorialConditionOfType<EndTurnTutorialCondition>();

            // Only the end of turn of the player named in the condition counts; the other side's
            // end of turn leaves it pending.
            if (endTurnTutorialCondition != null && endTurnTutorialCondition.Player == player)
            {
                RemoveRemainingTutorialCondition(endTurnTutorialCondition);
                AnimationEventsHandler.PlayerEndTurnAnimationEnded -= PlayerEndTurnAnimationEndedHandler;
            }
        }

        private void CardPlayedHandler(object sender, CardPlayedArgs e)
        {
            //hide tool tips as soon as we play a card
            GraphicCard3d graphicCard = _sessionCards.FindHandCard(e.Card);
            //only for player, card can be null for opponent
            if (graphicCard != null)
            {
                // The hand card lookup finds only the local player's cards, so tooltips close only
                // when the player plays a card.
                _sessionHUD.HideToolTips();
            }

            // Contextual help coming on next crush
            if (_explainNextCrush && e.CrushedCard != null && e.EventActor == ActorType.Player1)
            {
                // Shown for the first card played by the local player that crushes another card,
                // then the flag is cleared.
                _tutorialHUDInst.ShowTextBox(Strings.Get(StringID.CONTEXTUAL_RULE_TUTO_CRUSH), ScreenPosition.TopCenter);
                _explainNextCrush = false;
            }

            // Contextual help coming on next ruse
            if (_explainNextRuse && e.Card.IsSpecial)
            {
                // Shown for the first special card played; unlike the crush check there is no
                // actor test, so an opponent card also triggers it.
                _tutorialHUDInst.ShowTextBox(Strings.Get(StringID.CONTEXTUAL_RULE_TUTO_RUSE), ScreenPosition.TopCenter);
                _explainNextRuse = false;
            }
        }

        private void CardPlayedAnimationEndedHandler(int cardId)
        {
            CardInSlotTutorialCondition cardInSlotTutorialCondition = GetRemainingTutorialConditionOfType<CardInSlotTutorialCondition>();

            // The card must match the database id named in the condition; another card leaves the
            // condition pending.
            if (cardInSlotTutorialCondition != null && cardInSlotTutorialCondition.CardId == cardId)
            {
                // The zoomed card reference is cleared together with the condition.
                _zoomedCard = null;
                RemoveRemainingTutorialCondition(cardInSlotTutorialCondition);
                AnimationEventsHandler.CardPlayedAnimationEnded -= CardPlayedAnimationEndedHandler;
            }
        }

        private void OpponentCardZoomEndedHandler(GraphicEvent graphicEvent)
        {
            OpponentCardZoomTutorialCondition opponentCardZoomTutorialCondition = GetRemainingTutorialConditionOfType<OpponentCardZoomTutorialCondition>();

            // Pauses the zoom only while the step waits for it; the paused event continues on a
            // tap that closes the last text, or through a resume action.
            if (opponentCardZoomTutorialCondition != null)
            {
                // Paused before the condition is removed, so the next step's texts appear while
                // the zoom is still on screen.
                PauseGraphicEvent(graphicEvent);
                RemoveRemainingTutorialCondition(opponentCardZoomTutorialCondition);
                AnimationEventsHandler.OpponentCardZoomEnded -= OpponentCardZoomEndedHandler;
            }
        }

        private void FirstFuryAnimationEnded(GraphicEvent graphicEvent)
        {
            // Shows the fury rule text for 4 seconds the first time any fury animation ends, then
            // unsubscribes.
            _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.CONTEXTUAL_RULE_TUTO_FURY_EFFECT), 4f);
            AnimationEventsHandler.FuryAnimationEnded -= FirstFuryAnimationEnded;
        }

        private void WoundPileLongPressedHandler()
        {
            _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.TOOLTIP_HUD_DISCARD_PILE), 3f);
        }
        private void SlotLongPressedHandler(GraphicSlot slot)
        {
            // Only empty slots explain themselves on long press; slots holding a card show the
            // card tooltip through SlotDownHandler.
            if (!slot.HoldsCard)
            {
                _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.TOOLTIP_HUD_EMPTY_SLOT), 2f);
            }
        }

        private void CharacterMovedOnDemandHandler(object sender, CharacterMovedArgs args)
        {
            // Used for move on demand event

            MovePlayerOnBoardSpaceTutorialCondition movePlayerOnBoardSpaceTutorialCondition = GetRemainingTutorialConditionOfType<MovePlayerOnBoardSpaceTutorialCondition>();

            // Only hides the hand once the player reaches the target space; the condition itself
            // is removed by RabbidMoveEndedHandler after the move animation.
            if (movePlayerOnBoardSpaceTutorialCondition != null && movePlayerOnBoardSpaceTutorialCondition.Space == args.Destination)
            {
                // Both this handler and the on-demand card handler unregister themselves, so each
                // hand guide hides the hand only once.
                HideHand();
                _gameSession.UnregisterCharacterMovedHandler(CharacterMovedOnDemandHandler);
            }
        }

        private void CardPlayedOnDemandHandler(object sender, CardPlayedArgs args)
        {
            CardInSlotTutorialCondition cardInSlotTutorialCondition = GetRemainingTutorialConditionOfType<CardInSlotTutorialCondition>();

            // Compares the played card's database id with the condition; the condition is removed
            // later, by CardPlayedAnimationEndedHandler.
            if (cardInSlotTutorialCondition != null && cardInSlotTutorialCondition.CardId == args.Card.DatabaseId)
            {
                HideHand();
                _gameSession.UnregisterCardPlayedHandler(CardPlayedOnDemandHandler);
            }
        }

        private void GameStartedHandler(object sender, GameStartedArgs args)
        {
            // A popup is shown only if a DisplayPopup action ran before the game-started event
            // arrived.
            if (_startingMissionPopupData != null)
            {
                GenericPopup popup = GenericPopup.OpenPopup(Strings.Get(_startingMissionPopupData.TitleId), Strings.Get(_startingMissionPopupData.ContentId), EPopupType.Alert);
                // The popup's dismiss button feeds PopupDismissButtonHandler, which satisfies a
                // dismiss-popup condition.
                popup.SetDismissAction(PopupDismissButtonHandler, Strings.Get(StringID.TUTO_POPUP_START));
            }
            // One-shot: the start popup is offered once per session.
            _gameSession.UnregisterGameStartedHandler(GameStartedHandler);
        }

        private void GameEndedHandler(object sender, GameEndedArgs args)
        {
            // Only a Win result counts as success; any other result leads to the defeat popup
            // unless the tutorial was already finished once.
            _missionSuccess = args.GameResultInfos.Result == GameResult.Win;
            _gameSession.UnregisterGameEndedHandler(GameEndedHandler);
        }

        /// <summary>
        /// Public entry point that satisfies a pending end-game condition; without one pending it
        /// does nothing.
        /// </summary>
        public void LeaveTutorialSession()
        {
            //trigger end condition, and request the end of the session
            EndGameTutorialCondition endGameTutorialCondition = GetRemainingTutorialConditionOfType<EndGameTutorialCondition>();

            if (endGameTutorialCondition != null)
            {
                RemoveRemainingTutorialCondition(endGameTutorialCondition);
            }
        }

        private void MissionCompletedHandler(object sender, MissionCompletedEventArgs args)
        {
            // Stops Update from starting more steps after completion.
            _missionCompleted = true;

            // A win, or a player who already finished the tutorial once, ends the session
            // directly; otherwise the retry popup is shown.
            if (_missionSuccess || _hadFinishedTutorialOnce)
            {
                RequestEndSessionEvent.Invoke();
            }
            else
            {
                // The dismiss button retries the mission and the confirm button continues anyway;
                // both end up raising RequestEndSessionEvent.
                GenericPopup retryMission = GenericPopup.OpenPopup("Noob", Strings.Get(StringID.TUTO_DEFEAT_POPUP), EPopupType.Confirm);
                retryMission.SetDismissAction(FailedMissionRetryButtonHandler, Strings.Get(StringID.ERROR_BTN_RETRY));
                retryMission.SetConfirmAction(FailedMissionNextButtonHandler, Strings.Get(StringID.TUTO_LOSE_CONTINUE));
            }
        }

        private void FailedMissionRetryButtonHandler()
        {
            // Steps back the profile's last successful mission and clears the finished-once flag
            // before ending the session.
            Menu.ClientProfileSession.DecrementLastSuccessfulMission();
            if (Menu.ClientProfileSession.HasFinishedTutorialOnce)
            {
                Menu.ClientProfileSession.HasFinishedTutorialOnce = false;
            }
            // The session ends either way; what follows depends on the profile values changed just
            // above.
            RequestEndSessionEvent.Invoke();
        }

        private void FailedMissionNextButtonHandler()
        {
            RequestEndSessionEvent.Invoke();
        }

        #endregion

        #region Instructions Handler


        void OnDisplayTextTutorialAction(DisplayTextTutorialAction action)
        {
            // The text is localized here and shown at the position given by the action.
            _tutorialHUDInst.ShowTextBox(Strings.Get(action.TextId), action.TextBoxPosition);
        }

        void OnDisplayContextualRuleTutorialAction(DisplayContextualRuleTutorialAction action)
        {
            _sessionHUD.ShowContextualRuleText(Strings.Get(action.TextId), action.Duration);
        }

        void OnDisplayPopupTutorialAction(DisplayPopupTutorialAction action)
        {
            // Only stored; GameStartedHandler shows it when the game starts, and a later action
            // just replaces the stored data.
            _startingMissionPopupData = action;
        }

        void OnDisplayHudElementsTutorialAction(ChangeHudElementsVisibilityTutorialAction action)
        {
            DisplayHudElements(action.Elements, action.Visibility);
        }

        void OnLaunchPlayerTurnAnimationTutorialAction(LaunchPlayerTurnAnimationTutorialAction action)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionTurnPanel);
            // Plays the turn panel sound, then animates the panel in a coroutine that can satisfy
            // a turn-animation-ended condition.
            StartCoroutine(CoLaunchPlayerTurnAnimation(_sessionArena.PlayerTurnPanel, action.LocalPlayer));
        }

        void OnApplyGlowOnHudElementsTutorialAction(ApplyGlowOnHudElementsTutorialAction action)
        {
            HighlightHudElements(action.Elements, action.Visibility);
        }

        void OnMakeHudElementsPulseTutorialAction(MakeHudElementsPulseTutorialAction action)
        {
            MakeHudElementsPulse(action.Elements, action.Pulse);
        }

        void OnShowHandInputOnBoardTutorialAction(ShowHandInputOnBoardTutorialAction action)
        {
            // Tile positions are shifted by the serialized offset, then converted from main-camera
            // space into HUD space so the hand lines up with the tiles.
            var from = ComputeScreenPos(_sessionArena.BoardTiles[action.From].transform.position + _handDecalFromGroundTile, _sessionArena.MainCamera);
            var to = ComputeScreenPos(_sessionArena.BoardTiles[action.To].transform.position + _handDecalFromGroundTile, _sessionArena.MainCamera);
            ShowHand(from, to, action.HandOrigin, action.HandSpeed, Strings.GetUpperCase(action.TextId));
            // The on-demand move handler hides the hand once the player reaches the condition's
            // target space.
            _gameSession.RegisterCharacterMovedHandler(CharacterMovedOnDemandHandler);
        }

        void OnShowHandInputOnCardInHandTutorialAction(ShowHandInputOnCardInHandTutorialAction action)
        {
            // Assumes the card is in the hand; the swipe goes from the card to the card plus
            // _handDecalFromHandCard.
            GraphicCard3d handCard = _sessionCards.FindHandCardByDbId(action.CardId);
            var from = ComputeScreenPos(handCard.transform.position, _sessionCards.MainCamera);
            var to = ComputeScreenPos(handCard.transform.position + _handDecalFromHandCard, _sessionCards.MainCamera);
            ShowHand(from, to, action.HandOrigin, action.HandSpeed, Strings.GetUpperCase(action.TextId));
            // The on-demand card handler hides the hand once the card named by the card-in-slot
            // condition is played.
            _gameSession.RegisterCardPlayedHandler(CardPlayedOnDemandHandler);
        }

        void OnShowHandInputOnSlotTutorialAction(ShowHandInputOnSlotTutorialAction action)
        {
            // The target is always one of the local player's slots; its position is already in HUD
            // space, so it is not converted.
            GraphicSlot graphicSlot = _sessionHUD.Slots.GetGraphicSlot(true, action.TargetSlot);
            var from = graphicSlot.transform.position;
            var to = from + _handDecalFromSlot;
            ShowHand(from, to, action.HandOrigin, action.HandSpeed, Strings.GetUpperCase(action.TextId));
        }

        void OnZoomOnCardTutorialAction(ZoomOnCardTutorialAction action)
        {
            GraphicCard3d handCard = _sessionCards.FindHandCardByDbId(action.CardId);
            // A card id not found in the hand is skipped without zooming or showing a tooltip.
            if (handCard != null)
            {
                _sessionCards.GraphicHand.ZoomCard(handCard);
                // Shows the tooltip and card info exactly as if the player had selected the card.
                CardEnteredHandler(handCard);
            }
        }

        void OnUnzoomHandCardsTutorialAction(UnzoomHandCardsTutorialAction action)
        {
            _sessionCards.GraphicHand.UnZoomCards();
            _sessionHUD.HideToolTips();
            if (_additionalCardInfoInst != null)
            {
                _additionalCardInfoInst.Hide();
            }
        }

        void OnChangePlayerInteractionEnabilityTutorialAction(ChangePlayerInteractionEnabilityTutorialAction action)
        {
            // Saved first so hand cards initialized later pick up the same state.
            _canPlayerInteract = action.Enabled;
            EnableAllInteractions(_canPlayerInteract);
        }

        void OnDisplayChallengeIndicatorTutorialAction(DisplayChallengeIndicatorTutorialAction action)
        {
            // Hide the text box after 4s if no attack is launched
            string text = Strings.Get(action.TextId);
            // The text is wrapped in the bold white format and then completed at once, so it
            // appears instantly.
            _tutorialHUDInst.ShowTextBox(string.Format(ChallengeFormatTextBase, text), ScreenPosition.TopCenter);
            _tutorialHUDInst.SkipTextBox();
            // The text closes at the first attack start or after 4 seconds, whichever comes first.
            _gameSession.RegisterAttackStartedHandler(HideTextBoxOnAttackStartedHandler);

            StartCoroutine(CoHideTextBoxIn(4f));
        }

        void OnChangePlayerHandInteractionEnabilityTutorialAction(ChangePlayerHandInteractionEnabilityTutorialAction action)
        {
            // Only hand cards change here; board tiles keep their current state.
            _sessionCards.EnableHandCardsInteractions(action.Enabled);
        }

        void OnApplyGlowOnCardElementsTutorialAction(ApplyGlowOnCardElementsTutorialAction action)
        {
            // Card highlights need a zoomed card; without one the action is logged and skipped.
            if (_zoomedCard != null)
            {
                HighlightCardElements(action.Elements, action.Visibility);
            }
            else
            {
                Debug.LogWarning("TutorialUIManager :: ApplyGlowOnCardElements - ZoomedCard is null");
            }
        }

        void OnPauseOnOpponentCardZoomTutorialAction(PauseOnOpponentCardZoomTutorialAction action)
        {
            // The handler is armed by this action, not by the condition; it pauses the next
            // opponent card zoom while an opponent-zoom condition is pending.
            AnimationEventsHandler.OpponentCardZoomEnded += OpponentCardZoomEndedHandler;
        }

        void OnResumeOpponentCardZoomTutorialAction(ResumeOpponentCardZoomTutorialAction action)
        {
            // Continues an event paused by OpponentCardZoomEndedHandler; does nothing when none is
            // paused.
            ResumePausedGraphicEvent();
        }

        #endregion

        #region Conditions And End Step Handler

        void CheckRemainingConditions()
        {
            // An empty set means every condition of the current step is met, or the step had none.
            if (_remainingConditions.Count == 0)
            {
                StartNextStep();
            }
        }

        /// <summary>
        /// Tap, popup, turn-animation, opponent-zoom and end-game conditions need no setup: the
        /// handlers that remove them are subscribed elsewhere, and registering them here is what
        /// gets them tracked.
        /// </summary>
        void AddTapTutorialCondition(TapTutorialCondition condition)
        {
        }

        void AddDismissPopupTutorialCondition(DismissPopupTutorialCondition condition)
        {
        }

        void AddWaitForSecondsTutorialCondition(WaitForSecondsTutorialCondition condition)
        {
            // The condition clears itself after its delay, through CoWaitForSecondsCondition.
            StartCoroutine(CoWaitForSecondsCondition(condition));
        }

        void AddPlayerTurnAnimationEndedTutorialCondition(PlayerTurnAnimationEndedTutorialCondition condition)
        {
        }

        void AddMovePlayerOnBoardSpaceTutorialCondition(MovePlayerOnBoardSpaceTutorialCondition condition)
        {
            // Locks every hand card and tile, then turns the target tile's collider back on so it
            // is the only valid move.
            EnableOneInteraction(_sessionArena.BoardTiles[condition.Space].gameObject);
            AnimationEventsHandler.RabbidMoveAnimationEnded += RabbidMoveEndedHandler;
        }

        void AddLaunchAttackTutorialCondition(LaunchAttackTutorialCondition condition)
        {
            // The start and end handlers are both armed: the start hides the hand, the end clears
            // the condition.
            AnimationEventsHandler.AttackSequenceAnimationStarted += AttackSequenceAnimationStartedHandler;
            AnimationEventsHandler.AttackSequenceAnimationEnded += AttackSequenceAnimationEndedHandler;
        }

        void AddEndTurnTutorialCondition(EndTurnTutorialCondition condition)
        {
            AnimationEventsHandler.PlayerEndTurnAnimationEnded += PlayerEndTurnAnimationEndedHandler;
        }

        void AddCardInSlotTutorialCondition(CardInSlotTutorialCondition condition)
        {
            // Cleared when the played card's animation ends with a matching card id.
            AnimationEventsHandler.CardPlayedAnimationEnded += CardPlayedAnimationEndedHandler;
        }

        void AddOpponentCardZoomTutorialCondition(OpponentCardZoomTutorialCondition condition)
        {
        }

        void AddEndGameTutorialCondition(EndGameTutorialCondition condition)
        {
        }

        void RemoveRemainingTutorialCondition(TutorialCondition condition)
        {
            // Removal is by type, so it clears whatever condition of that type is pending; a
            // missing type is only logged.
            if (_remainingConditions.Remove(condition.GetType()) == false)
            {
                Debug.LogError("TutorialUIManager - Cannot find any condition of type " + condition.GetType().Name);
            }
        }

        TCondition GetRemainingTutorialConditionOfType<TCondition>()
            where TCondition : TutorialCondition
        {
            // TryGetValue leaves the out value null when no condition of this type is pending, so
            // callers get null.
            TutorialCondition condition;
            _remainingConditions.TryGetValue(typeof(TCondition), out condition);
            // Entries are keyed by their exact type, so the cast always matches when a condition
            // is found.
            return (TCondition)condition;
        }

        void StartNextStep()
        {
            // Any open text box is closed before the next step's actions run.
            _tutorialHUDInst.HideTextBox();
            Menu.Tutorial.StartNextStep();
        }

        /// <summary>
        /// Conditions still blocking the current step, one per type; empty means Update will
        /// request the next step.
        /// </summary>
        private readonly Dictionary<Type, TutorialCondition> _remainingConditions = new Dictionary<Type, TutorialCondition>();
        /// <summary>
        /// Texts shown one per tap by TouchesEndedHandler after the current text box.
        /// </summary>
        private readonly List<StringID> _queuedTexts = new List<StringID>(3);
        #endregion

        #region Helpers

        #region GraphicEvent
        /// <summary>
        /// Pause the specified graphicEvent by saving it in a field, to be used when player will tap on screen after reading an explication of an event
        /// </summary>
        private void PauseGraphicEvent(GraphicEvent graphicEvent)
        {
            graphicEvent.Pause();
            // Only the last paused event is kept for ResumePausedGraphicEvent.
            _pausedGraphicEvent = graphicEvent;
        }

        /// <summary>
        /// Unpause  the specified graphicEvent if there is one currently paused
        /// </summary>
        private void ResumePausedGraphicEvent()
        {
            if (_pausedGraphicEvent != null)
            {
                // Unpauses and then reports the event done, in that order, so events waiting below
                // it in the queue can finish too.
                _pausedGraphicEvent.UnPause();

                // Pour que les events bloqués dans la queue des events se terminent dans le cas ou l'UnPause est utilisé pour toute autres choses !
                // Pour rappel il recherchent l'event le plus haut actuellement dans leur pile et termine tous ceux dessous. Ce sont des event encore en pause
                // Mais qui sont "terminés" car lors de leur pause on les enlève de la pile.

                _pausedGraphicEvent.OnEventDone();
                // Cleared so a second resume does nothing.
                _pausedGraphicEvent = null;
            }
        }
        #endregion

        #region Highlights
        void HighlightHudElements(HudElements hudElement, bool on)
        {
            // Resolves every flag set in hudElement to its scene object; elements without an
            // object are skipped.
            var hudElements = FindHudElements(hudElement);
            if (on)
            {
                foreach (var element in hudElements)
                {
                    _tutorialHUDInst.HighlightHudElement(element.transform);
                }
            }
            else
            {
                UnlightElements(hudElements);
            }
        }

        void HighlightCardElements(CardElements cardElement, bool on)
        {
            var hudElements = FindCardElements(cardElement);
            if (on)
            {
                foreach (var element in hudElements)
                {
                    _tutorialHUDInst.HighlightCardElement(element.transform);
                }
            }
            else
            {
                UnlightElements(hudElements);
            }
        }

        /// <summary>
        /// Used by both HUD and card highlighting to turn the glow off on each object.
        /// </summary>
        void UnlightElements(List<GameObject> elements)
        {
            foreach (var element in elements)
            {
                _tutorialHUDInst.UnlightElement(element.transform);
            }
        }
        #endregion
        
        #region Hand

        void ShowHand(Vector3 from, Vector3 to, ScreenPosition handOrigin, float handSpeed, string txt)
        {
            _tutorialHUDInst.ShowHand(from, to, handOrigin, handSpeed, txt);
            // The touch handlers hide the hand while a finger is down and bring it back when it
            // lifts, until HideHand removes them.
            TouchScript.TouchManager.Instance.TouchesBegan += TouchesBeganWithHandHandler;
            TouchScript.TouchManager.Instance.TouchesEnded += TouchesEndedWithHandHandler;
            // Lets TouchesEndedWithHandHandler know the hand should come back after each touch.
            _handActive = true;
        }

        void HideHand()
        {
            // Undoes ShowHand: hides the hand, removes both touch handlers and clears the active
            // flag.
            _tutorialHUDInst.HideHand();
            TouchScript.TouchManager.Instance.TouchesBegan -= TouchesBeganWithHandHandler;
            TouchScript.TouchManager.Instance.TouchesEnded -= TouchesEndedWithHandHandler;
            _handActive = false;
        }
        #endregion

        #region Glow
        void MakeHudElementsPulse(HudElements hudElements, bool on)
        {
            var elements = FindHudElements(hudElements);
            foreach (var element in elements)
            {
                if (on)
                {
                    // Starts a looping pulse on each resolved element; turning it off stops the
                    // loop on the same elements.
                    _sessionHUD.MakeHudElementPulseLooping(element, 1.4f, 0.5f);
                }
                else
                {
                    _sessionHUD.StopHudElementPulseLoop(element);
                }
            }
        }
        #endregion

        #region ScreenPosition
        Vector3 ComputeScreenPos(Vector3 globalPos, Camera renderCamera)
        {
            var tmpScreenPos = globalPos;

            // Positions from the HUD camera are already in HUD space and are returned unchanged.
            if (renderCamera != _hudCamera)
            {
                // From 3D object on board (main camera render)
                tmpScreenPos = renderCamera.WorldToScreenPoint(tmpScreenPos);
                // The screen point is projected back at a depth of minus the HUD camera's z; for a
                // HUD camera at z = -10 facing along +z, that depth is 10 and the point lands on
                // the world plane z = 0.
                tmpScreenPos = _hudCamera.ScreenToWorldPoint(new Vector3(tmpScreenPos.x, tmpScreenPos.y, -_hudCamera.transform.position.z));
            }

            return tmpScreenPos;
        }
        #endregion

        #region PlayerInteract

        void EnableOneInteraction(GameObject interactableObject)
        {
            // Locks all hand cards and tiles first, so only the given object stays interactive.
            EnableAllInteractions(false);
            Collider collider = interactableObject.GetComponent<Collider>();
            if (collider != null)
            {
                // Objects without a Collider stay locked along with everything else.
                collider.enabled = true;
            }
        }

        void EnableAllInteractions(bool on)
        {
            // Cards inside player's hand + Tiles on the board :
            _sessionCards.EnableHandCardsInteractions(on);
            _sessionArena.EnableTilesInteractions(on);
        }

        #endregion

        #region Hud Elements

        void DisplayHudElements(HudElements hudElements, bool on)
        {
            // Resolves the flags to scene objects and shows or hides them all in one call.
            var uiObjects = FindHudElements(hudElements);
            _sessionHUD.DisplayElements(uiObjects, on);
        }

        #region SpecialSlots

        private void HandleSpecialHiddenSlot(HudElements hudElements)
        {
            // Each hidden stance or item slot is also taken out of its side's slot list, for both
            // the player and the opponent.
            if (hudElements.Has(HudElements.PlayerStanceSlot))
            {
                RemoveSlot(true, SlotType.Stance);
            }

            if (hudElements.Has(HudElements.PlayerItemSlot))
            {
                RemoveSlot(true, SlotType.Item);
            }

            if (hudElements.Has(HudElements.OpponentStanceSlot))
            {
                RemoveSlot(false, SlotType.Stance);
            }

            if (hudElements.Has(HudElements.OpponentItemSlot))
            {
                RemoveSlot(false, SlotType.Item);
            }
        }

        private void RemoveSlot(bool playerSlots, SlotType slotType)
        {
            var slot = _sessionHUD.Slots.GetGraphicSlot(playerSlots, slotType);
            if (slot != null)
            {
                // Removal from the list means later loops over the slot lists, such as the
                // long-press setup, skip that slot.
                var list = playerSlots ? _sessionHUD.Slots.PlayerSlotsList : _sessionHUD.Slots.OpponentSlotsList;
                list.Remove(slot);
            }
        }

        #endregion

        List<GameObject> FindHudElements(HudElements hudElements)
        {
            // Every enum value is tested against the flags; a value of 0 for HudElements.None maps
            // to null in FindHudElement and is skipped, whatever Has reports for it.
            var values = Enum.GetValues(typeof(HudElements));
            // Capacity is the number of enum values, the most elements the loop can add.
            var elements = new List<GameObject>(values.Length);

            foreach (var value in values)
            {
                if (hudElements.Has(value))
                {
                    // The boxed enum value is cast back to resolve its scene object.
                    var HudElement = FindHudElement((HudElements)value);
                    if (HudElement != null)
                    {
                        elements.Add(HudElement);
                    }
                }
            }

            return elements;
        }

        GameObject FindHudElement(HudElements hudElement)
        {
            switch (hudElement)
            {
                case HudElements.PlayerStanceSlot:
                    return _sessionHUD.Slots.GetGraphicSlot(true, SlotType.Stance).gameObject;
                case HudElements.PlayerItemSlot:
                    return _sessionHUD.Slots.GetGraphicSlot(true, SlotType.Item).gameObject;
                case HudElements.PlayerMove:
                    // Stat texts are highlighted through their parent objects, so the box around
                    // each value is the element used.
                    return (_sessionHUD.Stats.PlayerMoveText.transform.parent).gameObject;
                case HudElements.PlayerHealthPoints:
                    return (_sessionHUD.Stats.PlayerHealthPointsText.transform.parent).gameObject;
                case HudElements.PlayerFuryArea:
                    return _sessionHUD.Fury.PlayerButton.transform.parent.gameObject;
                case HudElements.OpponentHealthPoints:
                    return (_sessionHUD.Stats.OpponentHealthPointsText.transform.parent).gameObject;
                case HudElements.OpponentStanceSlot:
                    return _sessionHUD.Slots.GetGraphicSlot(false, SlotType.Stance).gameObject;
                case HudElements.OpponentItemSlot:
                    return _sessionHUD.Slots.GetGraphicSlot(false, SlotType.Item).gameObject;
                case HudElements.OpponentMove:
                    return (_sessionHUD.Stats.OpponentMoveText.transform.parent).gameObject;
                case HudElements.OpponentFuryArea:
                    return _sessionHUD.Fury.OpponentFuryArea;
                case HudElements.OptionsButton:
                    return _sessionHUD.Buttons.OptionsButton.gameObject;
                case HudElements.Fight:
                    return _sessionArena.FightPanel;
                case HudElements.PlayerTurn:
                    return _sessionArena.PlayerTurnPanel;
                case HudElements.EndTurnButton:
                    return _sessionHUD.Buttons.EndTurnButton.gameObject;
                // None has no object; values not listed here are logged and also return null.
                case HudElements.None:
                    return null;
                default:
                    Debug.LogWarning("TutorialUIManager::FindHudElement - Unhandled HudElement: " + hudElement);
                    return null;
            }
        }
        #endregion

        #region Card Elements
        /// <summary>
        /// Same resolution as FindHudElements, applied to the card element flags through
        /// FindCardElement.
        /// </summary>
        List<GameObject> FindCardElements(CardElements cardElements)
        {
            var values = Enum.GetValues(typeof(CardElements));
            List<GameObject> elements = new List<GameObject>(values.Length);

            foreach (var value in values)
            {
                if (cardElements.Has(value))
                {
                    var HudElement = FindCardElement((CardElements)value);
                    if (HudElement != null)
                    {
                        elements.Add(HudElement);
                    }
                }
            }

            return elements;
        }

        GameObject FindCardElement(CardElements cardElement)
        {
            switch (cardElement)
            {
                case CardElements.None:
                    return null;

                default:
                    Debug.LogWarning("TutorialUIManager::FindCardElement - Unhandler CardElements: " + cardElement);
                    return null;
            }
        }

        #endregion

        #region Animations
        IEnumerator CoLaunchPlayerTurnAnimation(GameObject playerTurnPanel, bool localPlayer)
        {
            // The panel is activated and its text chosen for the local player or the opponent
            // before the animation plays.
            playerTurnPanel.SetActive(true);
            playerTurnPanel.GetComponentInChildren<TextMeshProUGUI>().text =
                localPlayer ? Strings.Get(StringID.INGAME_DESC_YOUR_TURN) : Strings.Get(StringID.INGAME_DESC_OPPONENT_TURN);
            playerTurnPanel.GetComponent<Animation>().enabled = true;
            playerTurnPanel.GetComponent<Animation>().Play();

            // Polls once per frame until the Animation component stops playing.
            while (playerTurnPanel.GetComponent<Animation>().isPlaying)
            {
                yield return null;
            }

            // The panel is hidden again as soon as the animation ends.
            playerTurnPanel.SetActive(false);

            PlayerTurnAnimationEndedTutorialCondition condition = GetRemainingTutorialConditionOfType<PlayerTurnAnimationEndedTutorialCondition>();

            // Only the arena's own turn panel can satisfy the turn-animation-ended condition, and
            // only while one is pending.
            if ((condition != null) && playerTurnPanel.Equals(_sessionArena.PlayerTurnPanel))
            {
                RemoveRemainingTutorialCondition(condition);
            }
        }
        #endregion

        #region Coroutines
        IEnumerator CoHideTextBoxIn(float seconds)
        {
            // Hides whatever text box is open after the delay, even if an attack start already
            // closed it.
            yield return new WaitForSeconds(seconds);

            _tutorialHUDInst.HideTextBox();
        }

        IEnumerator CoWaitForSecondsCondition(WaitForSecondsTutorialCondition condition)
        {
            yield return new WaitForSeconds(condition.Seconds);

            // Removes the condition after its delay; if no condition of that type is pending by
            // then, the removal is only logged.
            RemoveRemainingTutorialCondition(condition);
        }

        #endregion 

        #endregion
    }
}
