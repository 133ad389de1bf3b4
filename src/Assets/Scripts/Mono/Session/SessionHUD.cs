/*
 * Drives the in-match heads-up display: Awake instantiates its popups and modules, then the
 * session logic calls the public methods to show health, armor, energy, weapon stats, slot cards,
 * fury state, the turn timer, tooltips and end-of-game screens. Many value changes are shown with
 * an iTween scale pulse. For text, the new value is applied at the peak of that pulse, and a value
 * that arrives while the pulse runs replaces the pending one. Methods that take a GraphicEvent
 * call its OnEventDone once their visual work ends, or at once when RemoveSlotCard finds no slot.
 * SetArenaCamera must run before stat effects or rabbid tooltips are placed,
 * InitializeAvatarImages before DisplayXpUpdate, and InitiateEndGame before any end-game display,
 * because each of these reads state stored by the earlier call.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.FX;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Menu = Assets.Scripts.Menu;
using Assets.Scripts.DebugClasses;

namespace Assets.Scripts.Mono.Session
{
    public class SessionHUD : MonoBehaviour
    {
        /// <summary>
        /// Groups of Inspector-assigned references follow. Each group is serialized so the scene or
        /// prefab fills it, and the methods below read these references without null checks unless
        /// a check is shown.
        /// </summary>
        [System.Serializable]
        public class HUDButtons
        {
            /// <summary>
            /// Only EndTurnButton, WoundPileButton and OptionsButton are made non-interactable by
            /// DisableAllButtons; WoundPileButtonFront and MulliganConfirmButton are toggled
            /// through SetActive elsewhere in this class.
            /// </summary>
            public Button             EndTurnButton;
            public Button             WoundPileButton;
            public Button             WoundPileButtonFront;
            public Button             MulliganConfirmButton;
            public Button             OptionsButton;
            /// <summary>
            /// Stays in its prefab state unless DebugConstants.ShowDebugUIButton turns it on in
            /// Awake.
            /// </summary>
            public GameObject         DebugButton;
        }

        [System.Serializable]
        public class HUDZones
        {
            /// <summary>
            /// Every object in this list moves down when the HUD hides and back up when it returns,
            /// the opposite direction to the player, opponent and end-turn zones.
            /// </summary>
            public List<GameObject>             BottomZoneObjects;
            public GameObject                   PlayerZone;
            public GameObject                   OpponentZone;
            public GameObject                   PlayerAvatarZone;
            public GameObject                   OpponentAvatarZone;
            /// <summary>
            /// This is the object that holds the Animation with the "EndTurnDisplay" clip, and it
            /// is the object switched on and off. Buttons.EndTurnButton is the clickable part whose
            /// interactable flag and position are used.
            /// </summary>
            public GameObject                   EndTurnButton;
            public FX_EndTurnTimer_UI           EndTurnTimerFx;
            /// <summary>
            /// Shown and hidden together with EndTurnTimerFx by ActivateEndTurnTimerFx.
            /// </summary>
            public GameObject                   EndTurnHood;
        }

        [System.Serializable]
        public class HUDStats
        {
            public TextMeshProUGUI              PlayerMoveText;
            public TextMeshProUGUI              PlayerHealthPointsText;
            public TextMeshProUGUI              PlayerArmorText;
            public TextMeshProUGUI              PlayerCurrentEnergyText;
            public TextMeshProUGUI              PlayerMaxEnergyText;
            public TextMeshProUGUI              OpponentMoveText;
            public TextMeshProUGUI              OpponentHealthPointsText;
            public TextMeshProUGUI              OpponentArmorText;
            public TextMeshProUGUI              OpponentCurrentEnergyText;
            public TextMeshProUGUI              OpponentMaxEnergyText;
            public TextMeshProUGUI              OpponentCardsInHandText;
            public TextMeshProUGUI              PlayerNameText;
            public TextMeshProUGUI              OpponentNameText;
            public GameObject                   PlayerManaArea;
            public GameObject                   OpponentManaArea;
            public GameObject                   PlayerManaFillIcon;
            public GameObject                   PlayerManaEmptyIcon;
            public GameObject                   OpponentManaFillIcon;
            public GameObject                   OpponentManaEmptyIcon;
            public Animation                    PlayerInfoAnimation;
            public Animation                    OpponentInfoAnimation;

            /// <summary>
            /// Both icon areas are the parent of the fill icon. SetActive on this parent shows or
            /// hides the fill and empty icons of that side together.
            /// </summary>
            public GameObject                   PlayerManaIconArea { get { return PlayerManaFillIcon.transform.parent.gameObject; } }
            public GameObject                   OpponentManaIconArea { get { return OpponentManaFillIcon.transform.parent.gameObject; } }
        }

        [System.Serializable]
        public class HUDFury
        {
            /// <summary>
            /// Its clicks go to listeners from RegisterActivateFuryListener. Its
            /// LongPressEventTrigger, if it has one, gets listeners from
            /// RegisterPlayerFuryLongPressListener.
            /// </summary>
            public Button                       PlayerButton;
            public GameObject                   PlayerUnactiveFury;
            public GameObject                   PlayerGlow;
            public GameObject                   PlayerWeaponLight;
            public GameObject                   PlayerStanceLight;
            public GameObject                   PlayerItemLight;
            public GameObject                   OpponentFuryArea;
            public GameObject                   OpponentFuryButton;
            public GameObject                   OpponentUnactiveFury;
            public GameObject                   OpponentFuryGlow;
            /// <summary>
            /// Both inserts get the front HUD's reference resolution through InitRect during Awake.
            /// </summary>
            public FuryAnimation                RightToLeftFuryInsert;
            public FuryAnimation                LeftToRightFuryInsert;
        }

        [System.Serializable]
        public class HUDSlots
        {
            public List<GraphicSlot>            PlayerSlotsList;
            public List<GraphicSlot>            OpponentSlotsList;

            /// <summary>
            /// Returns the first slot in the chosen side's list whose Type equals slotType. When
            /// none matches, it logs an error and returns null, and every caller in this class
            /// checks for that null.
            /// </summary>
            public GraphicSlot GetGraphicSlot(bool playerSlots, SlotType slotType)
            {
                List<GraphicSlot> workingList = playerSlots ? PlayerSlotsList : OpponentSlotsList;
                GraphicSlot targetGraphicSlot = null;
                foreach(GraphicSlot graphicSlot in workingList)
                {
                    if (graphicSlot.Type == slotType)
                    {
                        targetGraphicSlot =  graphicSlot;
                        break;
                    }
                }

                if (targetGraphicSlot == null)
                {
                    Debug.LogErrorFormat("Unable to find graphic slot for slot {0}", slotType.ToString());
                }

                return targetGraphicSlot;
            }

            /// <summary>
            /// Maps Weapon, Stance and Item cards to their slot types. Any other card type falls
            /// back to SlotType.Any, so the lookup then needs a slot whose Type is Any or it logs
            /// an error and returns null.
            /// </summary>
            public GraphicSlot GetGraphicSlot(bool playerSlots, CardType cardType)
            {
                SlotType slot = SlotType.Any;
                switch(cardType)
                {
                    case CardType.Weapon:
                        slot = SlotType.Weapon;
                        break;
                    case CardType.Stance:
                        slot = SlotType.Stance;
                        break;
                    case CardType.Item:
                        slot = SlotType.Item;
                        break;
                }
                return GetGraphicSlot(playerSlots, slot);
            }

            /// <summary>
            /// Matches by the SessionId of the card the slot currently shows, not by slot type, so
            /// a slot with no card (UiLogicCard null) is skipped. The error message reads
            /// logicCard.CardInfo.Name, so logicCard must not be null.
            /// </summary>
            public GraphicSlot GetGraphicSlot(bool playerSlots, Card logicCard)
            {
                List<GraphicSlot> workingList = playerSlots ? PlayerSlotsList : OpponentSlotsList;
                GraphicSlot targetGraphicSlot = null;
                foreach (GraphicSlot graphicSlot in workingList)
                {
                    if (graphicSlot.UiLogicCard != null && graphicSlot.UiLogicCard.SessionId == logicCard.SessionId)
                    {
                        targetGraphicSlot = graphicSlot;
                        break;
                    }
                }

                if (targetGraphicSlot == null)
                {
                    Debug.LogErrorFormat("Unable to find graphic slot for card {0}", logicCard.CardInfo.Name);
                }
                return targetGraphicSlot;
            }
        }



        [System.Serializable]
        public class HUDTexts
        {
            public Text                         MulliganInfos;
            public Text                         MulliganWaitingText;
            public Text                         MulliganCountdown;
            /// <summary>
            /// Awake hides it. ShowContextualRuleText can give it a display duration before showing
            /// it.
            /// </summary>
            public TimedTextBox                 ContextualRuleText;
            public TextMeshProUGUI              EndTurnButtonText;
        }

        [System.Serializable]
        public class HUDPlayerAvatar
        {
            public Image                        PlayerAvatarImage;
            public Image                        OpponentWeaponLight;
            public Image                        OpponentStanceLight;
            public Image                        OpponentItemLight;
            public Image                        OpponentAvatarImage;
            public LongPressEventTrigger        PlayerAvatarLongPress;
            public LongPressEventTrigger        OpponentAvatarLongPress;
        }

        [System.Serializable]
        public class HUDPopups
        {
            /// <summary>
            /// These are prefabs. The options and disconnection popups are instantiated once in
            /// Awake, while a new MissionRewardPopUp is instantiated on each
            /// DisplayMissionCompletePopup call.
            /// </summary>
            public OptionsPopup                 OptionsPopupPrefab;
            public PlayerDisconnectedPopup      PlayerDisconnectedPopupPrefab;
            public MissionRewardPopUp           MissionRewardPopUpPrefab;
        }

        [System.Serializable]
        public class HUDModules
        {
            /// <summary>
            /// Each module prefab is paired with a helper transform. The instance is parented there
            /// at origin and, for the end-game, XP and reward modules, stretched to fill it.
            /// </summary>
            public EndGameModule                EndGameModulePrefab;
            public RectTransform                EndGameHelper;

            public XpPopup                      XpPopupPrefab;
            public Transform                    XpUpdateHelper;

            public PlayersProfilesModule        PlayersProfilesModulePrefab;
            public RectTransform                PlayersProfilesModuleHelper;

            public ToolTipsBox                  ToolTipsBoxPrefab;
            public TextBoxBase                  ToolTipSinglePrefab;
            public Transform                    ToolTipsBoxHelper;

            public RewardModule                 RewardModulePrefab;
            public Transform                    RewardModuleHelper;
        }

        /// <summary>
        /// The distance every HUD slide uses: hiding the HUD, moving an attacked avatar zone, and
        /// the starting y of the mission popup.
        /// </summary>
        private const float                     HudAnimTranslationValueY = 250f;

        public const float                      HudAnimTime = 0.5f;      // in seconds [Also used in OptionsPopup]

        /// <summary>
        /// Horizontal gap between a card and its tooltip, applied to the left or right depending on
        /// which half the card is in. The Y value is multiplied by the card's scale, so at 0 it
        /// adds no height.
        /// </summary>
        private const float                     CardToolTipDecalX = 360f;
        private const float                     CardToolTipDecalY = 0f;

        /// <summary>
        /// Offset of a rabbid status tooltip from the rabbid's projected position. The X sign is
        /// flipped for rabbids on the positive-x side.
        /// </summary>
        private const float                     RabbidToolTipDecalX = 270f;
        private const float                     RabbidToolTipDecalY = 100f;

        /// <summary>
        /// A pulse scales an element by 1.4 over 0.2 seconds and then back by 1/1.4 over the same
        /// time. The end-turn explosion also waits this same 0.2 seconds before hiding the button.
        /// </summary>
        private const float                     HudElementScaleUpDownCoef = 1.4f;
        private const float                     HudElementScaleUpDownTime = 0.2f;

        private const string                    InfoAreaStartAnimName = "InfoAreaStart";
        private const string                    InfoAreaEndAnimName = "InfoAreaEnd";

        private const string                    EndTurnDisplayAnimName = "EndTurnDisplay";

        [System.Serializable]
        public class ScenesObjectsClass
        {
            public GameObject                   HudFront;
            public GameObject                   HudBack;
            public GameObject                   HUDOverlay;
            public GameObject                   HUDOverlayFront;
            public GameObject                   EndTurnGlow;
            public Camera                       HudFrontCamera;
            public Camera                       HudBackCamera;
        }

        /// <summary>
        /// Set by InitializeAvatarImages and used as the index into the per-class level and XP
        /// arrays of the game results.
        /// </summary>
        private CharacterClassType              _playerClass;
        private OptionsPopup                    _optionsPopupInst;
        private PlayerDisconnectedPopup         _playerDisconnectedPopupInst;
        private EndGameModule                   _endGameModule;
        private XpPopup                         _xpUpdatePopup;
        private RewardModule                    _rewardModule;

        private PlayersProfilesModule           _playersProfilesModule;
        private ToolTipsBox                     _tooltipsBox;
        private TextBoxBase                     _tooltipSingle;
        private LoadingScreen                   _loadingScreen;

        /// <summary>
        /// Needed to project rabbid world positions to the screen. It stays unset until
        /// SetArenaCamera is called.
        /// </summary>
        private Camera                          _arenaCamera;

        /// <summary>
        /// Guards HideHud and DisplayBackHud. Their iTween.MoveBy calls are relative, so two hides
        /// in a row would push the zones twice as far.
        /// </summary>
        private bool                            _hudDisplayed;

        // RabbidStats animation
        private static readonly Vector3         RabbidStatFxDecal = new Vector3(0.0f, 2.0f, 0.0f);
        /// <summary>
        /// Holds every stat effect from the moment it is created until its animation ends. It
        /// contains both the effect playing for a rabbid and the ones waiting behind it.
        /// </summary>
        private List<AnimatedStatFeedback>      _pendingAnimatedObjects;
        /// <summary>
        /// Null from Awake until InitiateEndGame stores the match result. The end-game, XP and
        /// unlock displays all read it.
        /// </summary>
        private GameResultInfos                 _gameResultInfos;
        
        /// <summary>
        /// Created only when DebugConstants.UseCheat is set; it is shown while the options popup is
        /// open.
        /// </summary>
        private CheatUi                         _cheatUi;
        
        // End Turn
        private string                          _endTurnLocText;
        /// <summary>
        /// Both labels are read once in Awake, and CoSwitchEndTurn picks one depending on whose
        /// turn it is.
        /// </summary>
        private string                          _opponentTurnLocText;

        [Space]public HUDButtons                Buttons;
        [Space]public HUDZones                  Zones;
        [Space]public HUDStats                  Stats;
        [Space]public HUDFury                   Fury;
        [Space]public HUDSlots                  Slots;
        [Space]public HUDTexts                  Texts;
        [Space]public HUDPlayerAvatar           AvatarZone;
        [Space]public HUDPopups                 Popups;
        [Space]public HUDModules                Modules;
        [Space]public ScenesObjectsClass        ScenesObjects;
        
        public OptionsPopup                     Options { get { return  _optionsPopupInst; } }
        public PlayerDisconnectedPopup          PlayerDisconnectionPopupInst { get { return _playerDisconnectedPopupInst; } }
        public EndGameModule                    EndGame { get { return _endGameModule; } }

        /// <summary>
        /// True while one avatar zone is lowered by DisplayAttackedZone. It stops a second lower,
        /// or a raise without a prior lower, from moving the zone again.
        /// </summary>
        private bool                            _attackedZoneDisplayedAlone;

        public void ShowCharacterUnlockedPopup()
        {
            // Reads UnlockedClass from the stored game result, so InitiateEndGame must have run
            // first. The class name fills the first placeholder of the localized text and a fixed
            // "50" the second.
            string localizedClassName = Strings.GetCharacterClassLocalizedName(_gameResultInfos.UnlockedClass);
            string content = string.Format(Strings.Get(StringID.SESSION_POPUP_END_CHARACTERUNLOCKED_CONTENT), localizedClassName, "50");
            Sprite charPortraitSprite = GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAvatarPortrait(_gameResultInfos.UnlockedClass);
            _rewardModule.DisplayUnlockChar(Strings.Get(StringID.SESSION_POPUP_END_CHARACTERUNLOCKED_TITLE), content, charPortraitSprite);
        }

        /// <summary>
        /// Module instances are created before the initial-state calls below, because HideToolTips
        /// and HideProfilesWidgets use the tooltip and profile instances those Init methods create.
        /// </summary>
        private void Awake()
        {
            // Initialize modules instances
            InitOptionsPopup();
            InitPlayerDisconnectedPopup();
            InitProfileWidgets();
            InitToolTipsBox();
            InitToolTipSingle();
            InitLoadingScreen();
            InitFuryAnimations();
            InitEndGameModule();
            InitXpUpdateModule();
            InitRewardModule();

            // The end-turn labels are fetched here once, so a later change of language does not
            // update them.
            InitializeLocalizedTexts();

            // HUD initial state
            ActivateEndTurnGlow(false);
            Texts.ContextualRuleText.HideTextBox();
            HideToolTips();
            HideProfilesWidgets();
            _gameResultInfos = null;
            _hudDisplayed = true;
            _attackedZoneDisplayedAlone = false;

            // The capacity of 4 is only a starting size; the list grows when more stat effects are
            // pending.
            _pendingAnimatedObjects = new List<AnimatedStatFeedback>(4);

            if(DebugConstants.ShowDebugUIButton)
            {
                Buttons.DebugButton.SetActive(true);
            }

            if (DebugConstants.UseCheat)
            {
            	// The cheat panel is created on a new, hidden GameObject and only becomes visible
            	// through OptionsButtonHandler.
            	_cheatUi = new GameObject("CHEAT").AddComponent<CheatUi>();
            	_cheatUi.gameObject.SetActive(false);
        	}

            Zones.EndTurnTimerFx.Initialize();

            // Canvas scaler sync
            ScenesObjects.HudFront.EnableBestCanvasScaler();
            ScenesObjects.HudBack.EnableBestCanvasScaler();
        }

        /// <summary>
        /// During mulligan the overlay is shown and the player avatar canvas gets sorting order 2.
        /// InitPlayScene reverses both.
        /// </summary>
        public void InitMulliganScene()
        {
            ScenesObjects.HUDOverlay.SetActive(true);
            // This assumes PlayerAvatarZone has a Canvas component; GetComponent returning null
            // here would throw.
            Zones.PlayerAvatarZone.GetComponent<Canvas>().sortingOrder = 2;
        }

        /// <summary>
        /// Leaves the mulligan layout: hides the overlay, puts the player avatar canvas back to
        /// order 0 and lets it use its parent's sorting again, enables the options button and hides
        /// the waiting text.
        /// </summary>
        public void InitPlayScene()
        {
            ScenesObjects.HUDOverlay.SetActive(false);
            Canvas playerAvatarCanvas = Zones.PlayerAvatarZone.GetComponent<Canvas>();
            playerAvatarCanvas.sortingOrder = 0;
            // Note : overrideSorting was already set to false when prefab was instantiated.
            playerAvatarCanvas.overrideSorting = false;

            Buttons.OptionsButton.interactable = true;
            ShowMulliganWaitingForOpponentText(false);
        }

        /// <summary>
        /// When both players use the same class, the opponent gets the alternate portrait so the
        /// two avatars look different. The chosen sprites also go to the profile widgets.
        /// </summary>
        public void InitializeAvatarImages(CharacterClassType playerClass, CharacterClassType opponentClass)
        {
            _playerClass = playerClass;
            var playerSprite = GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAvatarPortrait(playerClass);
            var opponentSprite = playerClass == opponentClass ? GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAlternateAvatarPortrait(opponentClass) : GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAvatarPortrait(opponentClass);

            AvatarZone.PlayerAvatarImage.sprite = playerSprite;
            AvatarZone.OpponentAvatarImage.sprite = opponentSprite;

            SetProfileWidgetAvatar(playerSprite, true);
            SetProfileWidgetAvatar(opponentSprite, false);
        }

        /// <summary>
        /// Writes the names both to the HUD text and to the profile widgets; true selects the local
        /// player's widget.
        /// </summary>
        public void InitializePlayersNames(string playerName, string opponentName)
        {
            Stats.PlayerNameText.text = playerName;
            Stats.OpponentNameText.text = opponentName;
            _playersProfilesModule.SetProfileName(true, playerName);
            _playersProfilesModule.SetProfileName(false, opponentName);
        }

        public void InitializePlayerRankAndPosition(int rank, int position, bool local)
        {
            _playersProfilesModule.SetProfileRankAndPosition(local, rank, position);
        }

        public void SetArenaCamera(Camera cam)
        {
            _arenaCamera = cam;
        }

        #region InitModulesInstances
        /// <summary>
        /// The null check only guards the setup after Instantiate. The popup is parented to the
        /// front HUD at origin, sized to the canvas reference resolution when a scaler exists, and
        /// left inactive until OptionsButtonHandler displays it.
        /// </summary>
        private void InitOptionsPopup()
        {
            _optionsPopupInst = Instantiate(Popups.OptionsPopupPrefab);
            if (_optionsPopupInst != null)
            {
                _optionsPopupInst.transform.SetParentAsOrigin(ScenesObjects.HudFront.transform);
                _optionsPopupInst.CloseButton.onClick.AddListener(CloseOptionsPopupButtonHandler);
                CanvasScaler canvasScaler = ScenesObjects.HudFront.GetBestCanvasScaler();
                if (canvasScaler != null)
                    _optionsPopupInst.InitCanvas(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y);
                _optionsPopupInst.gameObject.SetActive(false);
            }
        }

        private void InitPlayerDisconnectedPopup()
        {
            _playerDisconnectedPopupInst = Instantiate(Popups.PlayerDisconnectedPopupPrefab);
            if (_playerDisconnectedPopupInst != null)
            {
                _playerDisconnectedPopupInst.Hide();
            }
        }

        /// <summary>
        /// The profile module is given the front canvas reference resolution as its size and starts
        /// with neither player in guard. The scaler is used without a null check here.
        /// </summary>
        private void InitProfileWidgets()
        {
            _playersProfilesModule = Instantiate(Modules.PlayersProfilesModulePrefab);
            CanvasScaler canvasScaler = ScenesObjects.HudFront.GetBestCanvasScaler();
            RectTransform rect = _playersProfilesModule.GetComponent<RectTransform>();
            rect.SetParentAsRectOrigin(Modules.PlayersProfilesModuleHelper);
            rect.sizeDelta = new Vector2(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y);
            SetProfileWidgetInGuard(false, true);
            SetProfileWidgetInGuard(false, false);
        }

        private void InitToolTipsBox()
        {
            _tooltipsBox = Instantiate(Modules.ToolTipsBoxPrefab);
            _tooltipsBox.transform.SetParentAsOrigin(Modules.ToolTipsBoxHelper);
            // Prepares four tip boxes; ShowToolTipForCard passes as many tips as the card's
            // ComputeTipsList returns.
            _tooltipsBox.InitializeBoxes(4);
        }

        /// <summary>
        /// The single tooltip shares the helper transform with the multi-tip box. It is used for
        /// rabbid and fury tooltips, while cards use the box.
        /// </summary>
        private void InitToolTipSingle()
        {
            _tooltipSingle = Instantiate(Modules.ToolTipSinglePrefab);
            _tooltipSingle.transform.SetParentAsOrigin(Modules.ToolTipsBoxHelper);
            _tooltipSingle.HideTextBox();
        }

        private void InitLoadingScreen()
        {
            // Looks up an existing LoadingScreen in the scene rather than instantiating one, so
            // every loading method below depends on that object being present.
            _loadingScreen = FindObjectOfType<LoadingScreen>();
        }

        private void InitFuryAnimations()
        {
            CanvasScaler scaler = ScenesObjects.HudFront.GetBestCanvasScaler();
            Fury.RightToLeftFuryInsert.InitRect(scaler.referenceResolution.x, scaler.referenceResolution.y);
            Fury.LeftToRightFuryInsert.InitRect(scaler.referenceResolution.x, scaler.referenceResolution.y);
        }

        private void InitEndGameModule()
        {
            _endGameModule = Instantiate(Modules.EndGameModulePrefab);
            _endGameModule.transform.SetParentAsOrigin(Modules.EndGameHelper);
            _endGameModule.GetComponent<RectTransform>().SetRectAsStrech();
            _endGameModule.gameObject.SetActive(false);
        }

        private void InitXpUpdateModule()
        {
            _xpUpdatePopup = Instantiate(Modules.XpPopupPrefab);
            _xpUpdatePopup.transform.SetParentAsOrigin(Modules.XpUpdateHelper);
            _xpUpdatePopup.GetComponent<RectTransform>().SetRectAsStrech();
            _xpUpdatePopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Init runs before the module is deactivated, so its setup happens while the object is
        /// still active.
        /// </summary>
        private void InitRewardModule()
        {
            _rewardModule = Instantiate(Modules.RewardModulePrefab);
            _rewardModule.transform.SetParentAsOrigin(Modules.RewardModuleHelper);
            _rewardModule.GetComponent<RectTransform>().SetRectAsStrech();
            _rewardModule.Init();
            _rewardModule.gameObject.SetActive(false);
        }
        #endregion

        private void InitializeLocalizedTexts()
        {
            _endTurnLocText = Strings.Get(StringID.INGAME_BTN_END_TURN);
            _opponentTurnLocText = Strings.Get(StringID.INGAME_BTN_OPPONENT_TURN);
        }

        #region OptionsButtonEvents

        /// <summary>
        /// Pauses the game sound context and opens the options popup with its texts and close
        /// button. The cheat panel, when it exists, is shown alongside it.
        /// </summary>
        public void OptionsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionMenuOptionClic);
            SoundManager.Instance.SetContextState(ContextState.GamePaused);
            _optionsPopupInst.Display();
            _optionsPopupInst.InitTextes();
            _optionsPopupInst.ActivateCloseButton(true);

            if(_cheatUi != null)
            	_cheatUi.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the cheat panel is hidden here; this handler is added to the popup's close button
        /// in InitOptionsPopup.
        /// </summary>
        public void CloseOptionsPopupButtonHandler()
        {
            if(_cheatUi != null)
            	_cheatUi.gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// When the slot is missing the event is completed at once. Otherwise CoHideSlotCard
        /// completes it after the card is hidden, so the caller's event always gets OnEventDone.
        /// </summary>
        public void RemoveSlotCard(Slot slot, bool localPlayer, GraphicEvent graphicEvent)
        {
            GraphicSlot graphicSlot = Slots.GetGraphicSlot(localPlayer, slot.Type);
            if (graphicSlot != null)
            {
                StartCoroutine(CoHideSlotCard(graphicSlot, graphicEvent));
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Waits until no iTween runs on the slot or its children, so the mini card is not hidden
        /// in the middle of a running tween, and then completes the event.
        /// </summary>
        private System.Collections.IEnumerator CoHideSlotCard(GraphicSlot graphicSlot, GraphicEvent graphicEvent)
        {
            while (iTween.CountInChildren(graphicSlot.gameObject) > 0)
            {
                yield return null;
            }

            graphicSlot.HideMiniCard();
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Does nothing when no slot of that type exists; the slot lookup has already logged the
        /// error.
        /// </summary>
        public void DisplaySlotCard(Card logicCard, SlotType slotType, bool localPlayer)
        {
            GraphicSlot graphicSlot = Slots.GetGraphicSlot(localPlayer, slotType);
            if (graphicSlot != null)
            {
                DisplaySlotCard(graphicSlot, logicCard);
            }
        }

        /// <summary>
        /// A card marked IsUnknown shows the generic trap mini sprite instead of its own, so a
        /// hidden card is not shown face up. A null card is only logged.
        /// </summary>
        private void DisplaySlotCard(GraphicSlot slot, Card logicCard)
        {
            if (logicCard != null)
            {
                var cardSprite = logicCard.IsUnknown ?
                        AssetLoadingUtilities.LoadCardMiniTrapSprite() :
                        AssetLoadingUtilities.LoadCardMiniSprite(logicCard.DatabaseId, logicCard.CardInfo.Class);
                slot.DisplayMiniCardInSlot(cardSprite, logicCard);
            }
            else
            {
                Debug.LogErrorFormat("Attempt to display a null card in a {0} slot!", slot.Type.ToString());
            }
        }

        // WEAPON UPDATES

        public void UpdateWeaponInfo(bool local, CardHolder weaponInfo, int newAttackValue, int newAttackRange)
        {
            // The cast yields null when the weapon slot is not a WeaponGraphicSlot, and then
            // nothing is updated. Attack and range are compared separately, so only the value that
            // changed is animated.
            var graphicSlot = Slots.GetGraphicSlot(local, SlotType.Weapon) as WeaponGraphicSlot;
            if (graphicSlot != null)
            {
                if (!graphicSlot.IsCurrentDisplayedAttackValue(newAttackValue))
                {
                    // The text colour comes from comparing the new attack to the weapon card's
                    // base attack; ComputeTextColor decides the colour.
                    UpdateWeaponInfo(graphicSlot.AttackValueText, weaponInfo.GetAttackValue(), newAttackValue);

                    // HUD element scale effect
                    ScaleUpDownArgs scaleArgs = new ScaleUpDownArgs(graphicSlot.CurrentAttackIcon, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
                    // The icon pulse is skipped when the icon is already tweening, because
                    // MakeHudElementScaleUpAndDown returns early for non-looping pulses on a busy
                    // element.
                    MakeHudElementScaleUpAndDown(scaleArgs, false);
                }

                if (!graphicSlot.IsCurrentDisplayedRangeValue(newAttackRange))
                {
                    UpdateWeaponInfo(graphicSlot.RangeValueText, weaponInfo.GetAttackRange(), newAttackRange);

                    // HUD element scale effect
                    ScaleUpDownArgs scaleArgs = new ScaleUpDownArgs(graphicSlot.CurrentRangeIcon, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
                    MakeHudElementScaleUpAndDown(scaleArgs, false);
                }
            }
        }

        /// <summary>
        /// The text pulse targets the text's own GameObject, and the new value and colour are only
        /// applied at the peak of that pulse.
        /// </summary>
        private void UpdateWeaponInfo(TextMeshProUGUI tmp, int valueBase, int newValue)
        {
            Color color = WeaponGraphicSlot.ComputeTextColor(newValue, valueBase);

            UpdateTextWithAnimation(tmp, tmp.gameObject, newValue.ToString(), color, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
        }
        
        #region Uses counts (trap, equipment)

        /// <summary>
        /// Finds the slot that shows this exact card by its SessionId, so a card not currently
        /// shown in a slot updates nothing.
        /// </summary>
        public void UpdateUsesOnSlot(bool local, Card logicCard)
        {
            var graphicSlot = Slots.GetGraphicSlot(local, logicCard);
            if (graphicSlot != null)
            {
                // The number shown is chosen in order: the activation cost when the card has a
                // payable ability, otherwise its current fading when it is a fading card,
                // otherwise its remaining uses.
                int usageCount = logicCard.HasPayableAbility() ? logicCard.GetActivationCost() : (logicCard.IsFadingCard() ? logicCard.GetCurrentFading() : logicCard.GetRemainingUsagesCount());
                var textComponent = graphicSlot.CurrentUsesText;
                // A slot without a uses text is left alone, and a count of exactly 999 is never
                // written.
                if (textComponent != null && usageCount != 999)
                {
                    // The pulse scales CurrentUsesArea while the number itself is written to
                    // CurrentUsesText at the pulse peak, always in white.
                    UpdateTextWithAnimation(textComponent, graphicSlot.CurrentUsesArea, usageCount.ToString(), Color.white, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
                }
            }
        }

        #endregion

        // The below methods should be called when color FX need to be played
        public void PlayCardTriggeredFx(SlotType slotType, bool local)
        {
            // Looks the slot up by slot type; PlayTrapTriggeredFx below does the same from a card
            // type.
            GraphicSlot graphicSlot = Slots.GetGraphicSlot(local, slotType);
            if (graphicSlot != null)
            {
                graphicSlot.PlayPanFxOnce();
            }
        }

        public void PlayTrapTriggeredFx(CardType cardType, bool local)
        {
            // Weapon, stance and item cards map to their slots. Other card types look for a slot
            // of type Any and do nothing if none exists.
            GraphicSlot graphicSlot = Slots.GetGraphicSlot(local, cardType);
            if (graphicSlot != null)
            {
                graphicSlot.PlayPanFxOnce();
            }
        }

        // -- Mulligan texts and buttons

        public void HideMulliganButton()
        {
            // Only hides the button; nothing in this class shows it again.
            Buttons.MulliganConfirmButton.gameObject.SetActive(false);
        }

        public void HideMulliganTexts()
        {
            Texts.MulliganCountdown.gameObject.SetActive(false);
            Texts.MulliganInfos.gameObject.SetActive(false);
        }

        public void ShowMulliganWaitingForOpponentText(bool on)
        {
            Texts.MulliganWaitingText.gameObject.SetActive(on);
        }

        /// <summary>
        /// The fury button, wound pile front button and mulligan button keep their state;
        /// InitPlayScene turns the options button back on.
        /// </summary>
        public void DisableAllButtons()
        {
            Buttons.OptionsButton.interactable = false;
            Buttons.EndTurnButton.interactable = false;
            Buttons.WoundPileButton.interactable = false;
        }

        // Fury UI
        public bool IsPlayerFuryButtonLongPressed
        {
            // Reports false when the fury button has no LongPressEventTrigger, so callers cannot
            // tell a missing trigger apart from a short press.
            get
            {
                LongPressEventTrigger trigger = Fury.PlayerButton.GetComponent<LongPressEventTrigger>();
                if (trigger != null)
                {
                    return trigger.LongPressTriggered;
                }

                return false;
            }
        }

        /// <summary>
        /// AddListener stacks listeners, so registering the same handler twice makes it run twice
        /// per click.
        /// </summary>
        public void RegisterActivateFuryListener(UnityAction listener)
        {
            Fury.PlayerButton.onClick.AddListener(listener);
        }

        /// <summary>
        /// Listeners go on both the active and the inactive fury objects, so a long press works in
        /// either state. An object without a trigger is skipped.
        /// </summary>
        public void RegisterPlayerFuryLongPressListener(UnityAction longPressListener, UnityAction pointerUpListener)
        {
            SetLongPressListeners(Fury.PlayerButton.gameObject, longPressListener, pointerUpListener);

            SetLongPressListeners(Fury.PlayerUnactiveFury, longPressListener, pointerUpListener);
        }

        public void RegisterOpponentFuryLongPressListener(UnityAction longPressListener, UnityAction pointerUpListener)
        {
            SetLongPressListeners(Fury.OpponentFuryButton, longPressListener, pointerUpListener);

            SetLongPressListeners(Fury.OpponentUnactiveFury, longPressListener, pointerUpListener);
        }

        public void SyncPlayerFuryLightsWithSlots()
        {
            SyncFuryLightsWithSlots(Slots.PlayerSlotsList, true);
        }

        public void SyncOpponentFuryLightsWithSlots()
        {
            SyncFuryLightsWithSlots(Slots.OpponentSlotsList, false);
        }

        /// <summary>
        /// Each graphic slot refreshes the light for its own logic slot, so every light in the list
        /// ends up matching whether its slot holds a card.
        /// </summary>
        private void SyncFuryLightsWithSlots(List<GraphicSlot> slotsList, bool local)
        {
            foreach(GraphicSlot slot in slotsList)
            {
                SyncFuryLightWithSlot(slot.LogicSlot, local);
            }
        }

        /// <summary>
        /// The local player's lights are GameObjects switched with SetActive, while the opponent's
        /// are Images switched with enabled. Slot types other than weapon, stance and item leave
        /// all lights unchanged.
        /// </summary>
        public void SyncFuryLightWithSlot(Slot slot, bool local)
        {
            bool holdCard = slot.IsHoldingCard;
            switch (slot.Type)
            {
                case SlotType.Weapon:
                    if (local)
                    {
                        Fury.PlayerWeaponLight.SetActive(holdCard);
                    }
                    else
                    {
                        AvatarZone.OpponentWeaponLight.enabled = holdCard;
                    }

                    break;
                case SlotType.Stance:
                    if (local)
                    {
                        Fury.PlayerStanceLight.SetActive(holdCard);
                    }
                    else
                    {
                        AvatarZone.OpponentStanceLight.enabled = holdCard;
                    }

                    break;
                case SlotType.Item:
                    if (local)
                    {
                        Fury.PlayerItemLight.SetActive(holdCard);
                    }
                    else
                    {
                        AvatarZone.OpponentItemLight.enabled = holdCard;
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows or hides the whole fury button with its glow. EnablePlayerFuryInteraction instead
        /// keeps the button visible and only changes whether it can be clicked.
        /// </summary>
        public void ActivateFuryButton(bool local, bool on)
        {
            if (local)
            {
                Fury.PlayerButton.gameObject.SetActive(on);
                Fury.PlayerGlow.SetActive(on);
            }
            else
            {
                Fury.OpponentFuryButton.SetActive(on);
                Fury.OpponentFuryGlow.SetActive(on);
            }
        }

        public void EnablePlayerFuryInteraction(bool on)
        {
            Fury.PlayerButton.interactable = on; 
            Fury.PlayerGlow.SetActive(on);
        }

        /// <summary>
        /// Skips objects without a LongPressEventTrigger instead of failing.
        /// </summary>
        private static void SetLongPressListeners(GameObject gameObj, UnityAction longPressListener, UnityAction pointerUpListener)
        {
            LongPressEventTrigger trigger = gameObj.GetComponent<LongPressEventTrigger>();
            if (trigger != null)
            {
                RegisterLongPressListeners(trigger, longPressListener, pointerUpListener);
            }
        }

        /// <summary>
        /// Writes the starting values without a pulse; later changes go through UpdateHealth, which
        /// animates them.
        /// </summary>
        public void SetInitialHealth(int localHp, int opponentHp)
        {
            Stats.PlayerHealthPointsText.text = localHp.ToString();
            Stats.OpponentHealthPointsText.text = opponentHp.ToString();
            SetProfileWidgetHealthPoints(localHp, true);
            SetProfileWidgetHealthPoints(opponentHp, false);
        }

        /// <summary>
        /// The HUD text is updated at the peak of its pulse, while the profile widget gets the
        /// value at once.
        /// </summary>
        public void UpdateHealth(int hp, bool local)
        {
            TextMeshProUGUI tmp = local ? Stats.PlayerHealthPointsText : Stats.OpponentHealthPointsText;
            UpdateTextWithAnimation(tmp, tmp.gameObject, hp.ToString(), Color.white, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
            SetProfileWidgetHealthPoints(hp, local);
        }

        public void UpdateMovesCount(int movesCount, bool local)
        {
            TextMeshProUGUI tmp = local ? Stats.PlayerMoveText : Stats.OpponentMoveText;
            UpdateTextWithAnimation(tmp, tmp.gameObject, movesCount.ToString(), Color.white, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
        }

        /// <summary>
        /// Armor is written without animation, and the parent of the armor text is shown only for
        /// values above 0. For example, 3 shows "3" and a value of 0 hides the armor area.
        /// </summary>
        public void UpdateArmor(int armor, bool local)
        {
            TextMeshProUGUI tmp = local ? Stats.PlayerArmorText : Stats.OpponentArmorText;
            tmp.text = armor.ToString();
            tmp.transform.parent.gameObject.SetActive(armor > 0);
            SetProfileWidgetArmor(armor, local);
        }

        public void ActivateManaIconAreas(bool local, bool opponent)
        {
            Stats.PlayerManaIconArea.SetActive(local);
            Stats.OpponentManaIconArea.SetActive(opponent);
        }

        /// <summary>
        /// Texts are set first, then the mana icon, which also pulses.
        /// </summary>
        public void SetEnergy(int maxEnergy, int currentEnergy, bool local)
        {
            SetEnergyTexts(maxEnergy, currentEnergy, local);
            SetManaIcon(currentEnergy, local);
        }

        private void SetEnergyTexts(int maxEnergy, int currentEnergy, bool local)
        {
            TextMeshProUGUI currentTMP = local ? Stats.PlayerCurrentEnergyText : Stats.OpponentCurrentEnergyText;
            TextMeshProUGUI maxTMP = local ? Stats.PlayerMaxEnergyText : Stats.OpponentMaxEnergyText;

            currentTMP.text = currentEnergy.ToString();
            maxTMP.text = maxEnergy.ToString();
        }

        /// <summary>
        /// Exactly one of the two icons is visible: the empty one at 0 or below, the fill one above
        /// 0. For example, 0 shows and pulses the empty icon, and 2 shows and pulses the fill icon.
        /// </summary>
        private void SetManaIcon(int currentEnergy, bool local)
        {
            GameObject emptyIcon = local ? Stats.PlayerManaEmptyIcon : Stats.OpponentManaEmptyIcon;
            GameObject fillIcon = local ? Stats.PlayerManaFillIcon : Stats.OpponentManaFillIcon;

            emptyIcon.SetActive(currentEnergy <= 0);
            fillIcon.SetActive(currentEnergy > 0);

            GameObject targetIcon = currentEnergy <= 0 ? emptyIcon : fillIcon;
            ScaleUpDownArgs scaleArgs = new ScaleUpDownArgs(targetIcon, HudElementScaleUpDownCoef, HudElementScaleUpDownTime);
            MakeHudElementScaleUpAndDown(scaleArgs, false);
        }

        public void SetOpponentHandSize(int count)
        {
            Stats.OpponentCardsInHandText.text = count.ToString();
        }

        /// <summary>
        /// Exactly one of the two wound pile buttons is active. The back one has its local rotation
        /// reset whenever it is shown.
        /// </summary>
        public void SetWoundPileZone(bool front)
        {
            Buttons.WoundPileButton.gameObject.SetActive(!front);
            if (!front)
            {
                Buttons.WoundPileButton.transform.localRotation = Quaternion.identity;
            }
            Buttons.WoundPileButtonFront.gameObject.SetActive(front);
        }

        /// <summary>
        /// Stores the result that the later end-game displays read, plays the win or loss sound,
        /// and passes a win flag to MsdkHandler.
        /// </summary>
        public void InitiateEndGame(GameResultInfos gameResultInfos)
        {
            _gameResultInfos = gameResultInfos;

            // Sound
            var soundToPlay = gameResultInfos.Result == GameResult.Win ? GameSound.GameSessionGameWin : GameSound.GameSessionGameLoose;
            SoundManager.Instance.PlaySound(soundToPlay);
            MsdkHandler.Instance.SetPreviousGameResult(gameResultInfos.Result == GameResult.Win);
        }

        /// <summary>
        /// The skip handler is added to SkipScreenEvent, and UndisplayEndGameResultScreen later
        /// sets that event to null, removing every handler at once.
        /// </summary>
        public void DisplayEndGameResultPanel(System.Action skipEndGameScreenHandler)
        {
            EndGame.SkipScreenEvent += skipEndGameScreenHandler;
            EndGame.Init(_gameResultInfos);
        }

        /// <summary>
        /// Shows the popup at the player class's level and XP from before the game, then animates
        /// in. The bar animation to the new values starts only in the animate-in callback.
        /// </summary>
        public void DisplayXpUpdate()
        {
            _xpUpdatePopup.gameObject.SetActive(true);
            _xpUpdatePopup.UpdateLevelWidget(_gameResultInfos.BeforeGameXpInfos.Level[(int)_playerClass],
                _gameResultInfos.BeforeGameXpInfos.XpInLevel[(int)_playerClass]);
            _xpUpdatePopup.AnimateIn(OnXpPopupAnimationInCallback);
        }

        /// <summary>
        /// For VIP profiles the bar first fills to the XP without bonus and the value with bonus is
        /// queued after it, so the bonus is shown as a second step. Other profiles go straight to
        /// the final XP.
        /// </summary>
        private void OnXpPopupAnimationInCallback()
        {
            if (Menu.ClientProfileSession.Profile.IsVIP)
            {
                _xpUpdatePopup.AnimateProgressBarTo(_gameResultInfos.AfterGameXpInfosWithoutBonus.Level[(int)_playerClass],
                   _gameResultInfos.AfterGameXpInfosWithoutBonus.XpInLevel[(int)_playerClass]);

                _xpUpdatePopup.EnqueueAnimation(_gameResultInfos.AfterGameXpInfos.Level[(int)_playerClass],
                    _gameResultInfos.AfterGameXpInfos.XpInLevel[(int)_playerClass]);
            }
            else
            {
                _xpUpdatePopup.AnimateProgressBarTo(_gameResultInfos.AfterGameXpInfos.Level[(int)_playerClass],
                _gameResultInfos.AfterGameXpInfos.XpInLevel[(int)_playerClass]);
            }
        }

        public void RevokeXpUpdate(UnityAction animationCallback)
        {
            _xpUpdatePopup.AnimateOut(animationCallback);
        }

        public void UndisplayXpUpdate()
        {
            _xpUpdatePopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// The XP animation counts as complete once the popup's tap text is active.
        /// </summary>
        public bool IsXpAnimComplete()
        {
            return _xpUpdatePopup.IsTapTextActive();
        }

        public void DisplayPlayerSlots(bool on)
        {
            DisplaySlots(Slots.PlayerSlotsList, on);
        }

        public void DisplayOpponentSlots(bool on)
        {
            DisplaySlots(Slots.OpponentSlotsList, on);
        }

        /// <summary>
        /// Every slot passes through DisplayElement, so slot animations are paused along with their
        /// objects.
        /// </summary>
        private void DisplaySlots(IEnumerable<GraphicSlot> slots, bool on)
        {
            foreach (GraphicSlot slot in slots)
            {
                DisplayElement(slot.gameObject, on);
            }
        }

        public void DisplayElements(List<GameObject> elements, bool on)
        {
            foreach (GameObject element in elements)
            {
                DisplayElement(element, on);
            }
        }

        /// <summary>
        /// An element's Animation component, if present, is enabled and disabled together with the
        /// element.
        /// </summary>
        private void DisplayElement(GameObject element, bool on)
        {
            element.gameObject.SetActive(on);
            if (element.GetComponent<Animation>() != null)
            {
                element.GetComponent<Animation>().enabled = on;
            }
        }
            

        public void DisplayRewardWindow(string rewardScreenTitle, string rewardText, List<RewardParameters> rewardList)
        {
            _rewardModule.Display(rewardScreenTitle, rewardText, rewardList);
        }

        public void SetRewardModuleClickEvent(UnityAction action)
        {
            _rewardModule.SetClickAction(action);
        }

        /// <summary>
        /// Each call creates a new popup, places it at world position (0, -250, 0), and does not
        /// keep a reference to it.
        /// </summary>
        public void DisplayMissionCompletePopup(string title, string description)
        {
            MissionRewardPopUp popup = Instantiate(Popups.MissionRewardPopUpPrefab);
            popup.transform.position = new Vector3(0, -HudAnimTranslationValueY, 0);
            popup.SetTexts(title, description);
            popup.Animate();
        }

        public void UndisplayEndGameResultScreen()
        {
            EndGame.SkipScreenEvent = null;
            EndGame.gameObject.SetActive(false);
        }

        /// <summary>
        /// When the reward module is not active the callback runs at once, so the caller's callback
        /// always runs whether or not the module was shown.
        /// </summary>
        public void UndisplayRewardModule(UnityAction callback)
        {
            if (_rewardModule.gameObject.activeSelf)
            {
                _rewardModule.Undisplay(callback);
            }
            else
            {
                callback();
            }
        }

        #region HUD / EndTurn methods

        /// <summary>
        /// The timer effect is on whenever the remaining time is at most totalTime. A start sound
        /// plays when the effect turns on, and an end sound when it turns off.
        /// </summary>
        public void DisplayTurnTimer(float remainingTime, float totalTime)
        {
            // Sound effects & states update
            bool timerAlreadyDisplayed = Zones.EndTurnTimerFx.enabled;
            float targetValue = totalTime;
            bool newTimerActivateValue = remainingTime <= targetValue;
            ActivateEndTurnTimerFx(newTimerActivateValue);
            if(!timerAlreadyDisplayed && newTimerActivateValue)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionStartTimer);
            }
            if (timerAlreadyDisplayed && !newTimerActivateValue)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionEndTimer);
            }

            if (newTimerActivateValue) // refresh latest value in all cases for sync
            {
                // Converts remaining time to elapsed progress. For example, 12 seconds left of 30
                // gives 1 - 12/30 = 0.6.
                float pctFx = 1f - remainingTime / totalTime;
                Zones.EndTurnTimerFx.UpdateTimerValue(pctFx);
            }
        }

        /// <summary>
        /// Locks the button and plays the display clip backwards, which raises the end-turn button.
        /// </summary>
        public void PlayEndTurnUpAnimation()
        {
            Buttons.EndTurnButton.interactable = false;
            ActivateEndTurnGlow(false);
            PlayEndTurnAnimation(false);
        }

        public void PlayEndTurnExplosion(GraphicEvent graphicEvent)
        {
            StartCoroutine(CoPlayEndTurnExplosion(graphicEvent));
        }

        /// <summary>
        /// Resets glow and timer, then switches the button label and interactivity in a coroutine
        /// once the current button animation has finished.
        /// </summary>
        public void SetupEndTurnButton(bool localPlaying)
        {
            ActivateEndTurnGlow(false);
            ActivateEndTurnTimerFx(false);
            StartCoroutine(CoSwitchEndTurn(localPlaying));
        }

        public void ActivateEndTurnGlow(bool on)
        {
            ScenesObjects.EndTurnGlow.SetActive(on);
        }

        /// <summary>
        /// The explosion is parented to the end-turn zone's parent and then moved to the clickable
        /// button's world position, so it plays on top of the button.
        /// </summary>
        private void PlayEndTurnButtonExplosionFx()
        {
            AutonomousFx explosionFx = AssetLoadingUtilities.LoadEndTurnExplosionFxPrefab();
            if (explosionFx != null)
            {
                explosionFx = Instantiate(explosionFx);
                explosionFx.transform.SetParentAsOrigin(Zones.EndTurnButton.transform.parent);
                explosionFx.transform.position = Buttons.EndTurnButton.transform.position;
                explosionFx.gameObject.SetLayerRecursively(5/*Ui*/);
                explosionFx.PlayFx();
            }
        }

        private void ActivateEndTurnTimerFx(bool on)
        {
            Zones.EndTurnTimerFx.enabled = on;
            Zones.EndTurnHood.SetActive(on);
        }

        /// <summary>
        /// Down plays the clip forward from time 0. Up plays it at speed -1 starting from its end,
        /// so the same clip runs in reverse.
        /// </summary>
        private void PlayEndTurnAnimation(bool down)
        {
            Animation anim = Zones.EndTurnButton.GetComponent<Animation>();
            anim[EndTurnDisplayAnimName].speed = down ? 1 : -1;
            anim[EndTurnDisplayAnimName].time = down ? 0f : anim[EndTurnDisplayAnimName].length;
            anim.Play();
        }

        /// <summary>
        /// When the button is already shown, the coroutine waits for its animation to finish before
        /// switching the label. It only lowers the button again at the end.
        /// </summary>
        private System.Collections.IEnumerator CoSwitchEndTurn(bool localIsPlaying)
        {
            if (Zones.EndTurnButton.activeSelf)
            {
                Animation anim = Zones.EndTurnButton.GetComponent<Animation>();
                if (localIsPlaying) // next time we'll display the end turn, it'll have to be appeared animation
                {
                    PlayEndTurnAnimation(false);
                    yield return null; // wait 1 frame to simulate appeared status until we play the reward animation
                }
                // Also waits out a raise started by PlayEndTurnUpAnimation, so the switch does not
                // cut into it.
                while (anim.isPlaying)
                {
                    yield return null;
                }
            }
            else
            {
                // An inactive button, such as after the end-turn explosion, is only switched on;
                // it is then lowered by the down animation below.
                Zones.EndTurnButton.SetActive(true);
            }

            Texts.EndTurnButtonText.text = localIsPlaying ? _endTurnLocText : _opponentTurnLocText;
            Buttons.EndTurnButton.interactable = localIsPlaying;

            // The label and interactable flag are set before the lowering animation starts, so the
            // button appears with its new state.
            PlayEndTurnAnimation(true);
        }

        /// <summary>
        /// The button is hidden after 0.2 seconds, and only then is the event completed. A later
        /// SetupEndTurnButton will find it inactive.
        /// </summary>
        private System.Collections.IEnumerator CoPlayEndTurnExplosion(GraphicEvent graphicEvent)
        {
            PlayEndTurnButtonExplosionFx();
            yield return new WaitForSeconds(HudElementScaleUpDownTime);
            Zones.EndTurnButton.SetActive(false);
            graphicEvent.OnEventDone();
        }

        #endregion

        #region Rabbid animation
        // STATUS
        public bool IsPlayingStatAnimation()
        {
            // Stays true while any stat effect is playing or waiting, not only for one rabbid.
            return _pendingAnimatedObjects.Count > 0;
        }

        /// <summary>
        /// Each call creates one effect for the stat and adds it to the pending list. It plays at
        /// once only if no effect is already playing for the same rabbid, otherwise it stays hidden
        /// until CoPlayAnimation reaches it.
        /// </summary>
        public void PlayStatIconFx(RabbidCharacter rabbid, ERabbidStatFx stat, int val)
        {
            GameObject prefab = AssetLoadingUtilities.LoadCharacterStatFxPrefab(stat);
            if (prefab != null)
            {
                // Instantiate the fx
                GameObject fx = Instantiate(prefab);

                // Record pending animation fx (we don't start it if other fx is looping that rabbid)
                AnimatedStatFeedback data = new AnimatedStatFeedback(fx, rabbid.transform);
                // Added before the playing check below. IsPlayingAnimationFor only counts effects
                // whose Playing is true, so this new, not-yet-playing entry does not block itself.
                _pendingAnimatedObjects.Add(data);

                // Reset layer and parent
                fx.SetLayerRecursively(9/*Ui*/);
                // Parented to the front HUD and placed through the camera conversion, so the
                // effect is drawn in HUD space above the rabbid.
                fx.transform.SetParent(ScenesObjects.HudFront.transform);

                fx.transform.position = ComputeRabbidStatFxPosition(rabbid.transform);
                TextMeshProUGUI tmvp = fx.GetComponentInChildren<TextMeshProUGUI>();
                if (tmvp != null)
                {
                    string value = val.ToString();
                    // Positive values get a plus sign, while zero and negative values use plain
                    // ToString. For example, 3 shows "+3", -2 shows "-2" and 0 shows "0".
                    if (val > 0)
                    {
                        value = "+" + value;
                    }
                    tmvp.text = value;
                }

                // launch looping co-routine animation
                if(!IsPlayingAnimationFor(rabbid.transform))
                {
                    StartCoroutine(CoPlayAnimation(data));
                }
                else
                {
                    fx.SetActive(false);
                }
            }
            else
            {
                Debug.LogErrorFormat("PlayStatFX - {0} stat is not handled!", stat.ToString());
            }
        }

        // Animate a clone of the stat prefab +family and handle his position relatively to the rabbid during its animation
        // + handle the animation fx of that rabbid with precreated animation clips
        private System.Collections.IEnumerator CoPlayAnimation(AnimatedStatFeedback animatedFeedback)
        {
            // When the effect has no Animation, Play leaves Playing false, so the loop is skipped
            // and the effect is removed and destroyed at once.
            animatedFeedback.Play();

            while (animatedFeedback.Playing)
            {
                yield return null;
                animatedFeedback.Update();
                // The effect is repositioned every frame, so it follows the rabbid while the
                // rabbid moves.
                animatedFeedback.SetAnimatedObjectPosition(ComputeRabbidStatFxPosition(animatedFeedback.Rabbid));
            }

            _pendingAnimatedObjects.Remove(animatedFeedback);
            Destroy(animatedFeedback.AnimatedObject);

            // Play the first animation on the same rabbid
            animatedFeedback = GetFirstPendingAnimationFor(animatedFeedback.Rabbid);
            if(animatedFeedback != null)
            {
                animatedFeedback.AnimatedObject.SetActive(true);
                StartCoroutine(CoPlayAnimation(animatedFeedback));
            }
        }

        /// <summary>
        /// Raises the point by RabbidStatFxDecal above the rabbid, projects it to the screen with
        /// the arena camera, unprojects it with the front HUD camera, and flattens z to 0.
        /// </summary>
        private Vector3 ComputeRabbidStatFxPosition(Transform rabbid)
        {
            Vector3 vec = rabbid.position + RabbidStatFxDecal;
            Vector3 screenPos = _arenaCamera.WorldToScreenPoint(vec);
            // Convert to Front World (hud)
            screenPos = ScenesObjects.HudFrontCamera.ScreenToWorldPoint(screenPos);
            screenPos.z = 0;
            return screenPos;
        }

        /// <summary>
        /// Only entries that are not playing count, so the effect that has just ended and is still
        /// listed is never returned.
        /// </summary>
        private AnimatedStatFeedback GetFirstPendingAnimationFor(Transform rabbid)
        {
            if(IsPlayingStatAnimation())
            {
                for(int i = 0; i < _pendingAnimatedObjects.Count; ++i)
                {
                    AnimatedStatFeedback animFeedback = _pendingAnimatedObjects[i];
                    if (!animFeedback.Playing && animFeedback.Rabbid == rabbid)
                    {
                        return animFeedback;
                    }
                }
            }

            return null;
        }

        private bool IsPlayingAnimationFor(Transform rabbid)
        {
            if (IsPlayingStatAnimation())
            {
                foreach(AnimatedStatFeedback data in _pendingAnimatedObjects)
                {
                    if (data.Playing && data.Rabbid == rabbid)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tracks one stat effect instance and the rabbid it follows. Playing turns true in Play
        /// and false in the first Update after its Animation stops.
        /// </summary>
        private class AnimatedStatFeedback
        {
            private Animation _animation;

            public AnimatedStatFeedback(GameObject animatedObject, Transform rabbid)
            {
                AnimatedObject = animatedObject;
                Rabbid = rabbid;
                // Playing stays false until Play succeeds, so a new entry does not count as
                // playing for its rabbid.
                Playing = false;
                _animation = AnimatedObject.GetComponentInChildren<Animation>();
            }

            public GameObject AnimatedObject { get; private set; }
            public Transform Rabbid { get; private set; }
            public bool Playing { get; private set; }

            public void Update()
            {
                // Playing only goes from true to false here; calling Play again can set it back to
                // true.
                if (Playing && !_animation.isPlaying)
                {
                    Playing = false;
                }
            }

            public void Play()
            {
                if (_animation != null)
                {
                    if (!_animation.isPlaying)
                    {
                        _animation.Play();
                    }
                    Playing = true;
                }
            }

            public void SetAnimatedObjectPosition(Vector3 position)
            {
                AnimatedObject.transform.position = position;
            }
        }
        #endregion

        public void PlayWoundPileAnimation()
        {
            Buttons.WoundPileButton.GetComponent<Animation>().Play();
        }

        /// <summary>
        /// The two sides always get opposite clips. For example, when the local player will play,
        /// the player side gets "InfoAreaStart" and the opponent side "InfoAreaEnd".
        /// </summary>
        public void PlayInfoAreaAnimations(bool localWillPlay)
        {
            // Play HUD InfoArea animations
            string localAnimName = localWillPlay ? InfoAreaStartAnimName : InfoAreaEndAnimName;
            string opponentAnimName = localWillPlay ? InfoAreaEndAnimName : InfoAreaStartAnimName;
            Stats.PlayerInfoAnimation.Play(localAnimName);
            Stats.OpponentInfoAnimation.Play(opponentAnimName);
        }

        // ZOOM
        public void HideHud()
        {
            if (!_hudDisplayed)
                return;

            // The player, opponent and end-turn zones move up by 250 and the bottom objects move
            // down by 250, each over 0.5 seconds. DisplayBackHud moves them back by the same
            // amounts.
            iTween.MoveBy(Zones.PlayerZone, Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            iTween.MoveBy(Zones.OpponentZone, Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            iTween.MoveBy(Zones.EndTurnButton, Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            foreach (var obj in Zones.BottomZoneObjects)
            {
                iTween.MoveBy(obj, Vector3.down * HudAnimTranslationValueY, HudAnimTime);
            }

            _hudDisplayed = false; // Must be placed after value check
        }

        public void DisplayBackHud()
        {
            if (_hudDisplayed)
                return;

            iTween.MoveBy(Zones.PlayerZone, Vector3.up * -HudAnimTranslationValueY, HudAnimTime);
            iTween.MoveBy(Zones.OpponentZone, Vector3.up * -HudAnimTranslationValueY, HudAnimTime);
            iTween.MoveBy(Zones.EndTurnButton, Vector3.up * -HudAnimTranslationValueY, HudAnimTime);
            foreach (var obj in Zones.BottomZoneObjects)
            {
                iTween.MoveBy(obj, Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            }

            // Slots hidden by DisplayAttackedZone are shown again here when the HUD returns.
            DisplayPlayerSlots(true);
            DisplayOpponentSlots(true);

            _hudDisplayed = true;
        }

        /// <summary>
        /// Hides the attacked side's slots and lowers its avatar zone by 250 while the other side
        /// stays as it is. The flag stops a second call from lowering the zone twice.
        /// </summary>
        public void DisplayAttackedZone(bool attackedIsLocal)
        {
            if (_attackedZoneDisplayedAlone) return;

            if (attackedIsLocal)
            {
                DisplayPlayerSlots(false);
                iTween.MoveBy(Zones.PlayerAvatarZone, -1f * Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            }
            else
            {
                DisplayOpponentSlots(false);
                iTween.MoveBy(Zones.OpponentAvatarZone, -1f * Vector3.up * HudAnimTranslationValueY, HudAnimTime);
            }

            _attackedZoneDisplayedAlone = true;
        }

        public void UndisplayAttackedZone(bool attackedIsLocal)
        {
            if (!_attackedZoneDisplayedAlone) return;

            // Raises the zone named by the argument, so the caller must pass the same side as in
            // DisplayAttackedZone for the two offsets to cancel.
            iTween.MoveBy(attackedIsLocal ? Zones.PlayerAvatarZone : Zones.OpponentAvatarZone, 1f * Vector3.up * HudAnimTranslationValueY, HudAnimTime);

            _attackedZoneDisplayedAlone = false;
        }

        #region HudElement animation / effect

        /// <summary>
        /// Carries what a pulse needs to scale an element back down. AnimEndedMethodName is the
        /// method name iTween invokes on this component when the scale-up finishes.
        /// </summary>
        private class ScaleUpDownArgs
        {
            public ScaleUpDownArgs(GameObject element, float scaleCoef, float animTime)
            {
                Element = element;
                ScaleCoef = scaleCoef;
                AnimTime = animTime;
            }

            public GameObject Element { get; private set; }
            public float ScaleCoef { get; private set; }
            public float AnimTime { get; private set; }
            public virtual string AnimEndedMethodName { get { return "HudElementScaleUpEnded"; } }
        }

        /// <summary>
        /// Extends a pulse with the text and colour to apply at the pulse peak. SetParameters can
        /// change them while the pulse runs.
        /// </summary>
        private class UpdateTextAnimationArgs : ScaleUpDownArgs
        {
            public UpdateTextAnimationArgs(TextMeshProUGUI tmp, GameObject root, string targetText, Color targetColor, float scaleCoef, float animTime)
                : base(root, scaleCoef, animTime)
            {
                _tmp = tmp;
                SetParameters(targetText, targetColor);
            }

            private string TargetText { get; set; }
            private Color TargetColor { get; set; }
            public override string AnimEndedMethodName { get { return "UpdateTextAnimationEnded"; } }

            private TextMeshProUGUI _tmp;

            public void ApplyTargetText()
            {
                _tmp.text = TargetText;
                _tmp.color = TargetColor;
            }

            public void SetParameters(string targetText, Color targetColor)
            {
                TargetText = targetText;
                TargetColor = targetColor;
            }
        }

        /// <summary>
        /// When root has no running tween, a new pulse starts and carries the text. When one is
        /// running, the pending text is replaced instead, so rapid updates end on the latest value
        /// without stacking scale tweens.
        /// </summary>
        private void UpdateTextWithAnimation(TextMeshProUGUI tmp, GameObject root, string text, Color targetColor, float scaleCoef, float time)
        {
            if (iTween.Count(root) == 0)
            {
                UpdateTextAnimationArgs args = new UpdateTextAnimationArgs(tmp, root, text, targetColor, scaleCoef, time);
                MakeHudElementScaleUpAndDown(args, false);
            }
            else
            {
                UpdateTextScaleUpDownValues(tmp, root, text, targetColor);
            }
        }

        /// <summary>
        /// Reaches into the running iTween's arguments. If that tween is a text pulse, its pending
        /// text and colour are replaced. If it is some other tween, the text is written at once.
        /// </summary>
        private void UpdateTextScaleUpDownValues(TextMeshProUGUI tmp, GameObject root, string text, Color targetColor)
        {
            iTween itween = root.GetComponent<iTween>();
            if (itween != null)
            {
                var args = itween.Args;
                if (args.ContainsKey("oncompleteparams") && args["oncompleteparams"] is UpdateTextAnimationArgs)
                {
                    UpdateTextAnimationArgs saveTargetArgs = (UpdateTextAnimationArgs)args["oncompleteparams"];
                    saveTargetArgs.SetParameters(text, targetColor);
                }
                else
                {
                    tmp.text = text;
                    tmp.color = targetColor;
                }
            }
        }

        /// <summary>
        /// Applies the pending text at the peak of the pulse, then starts the scale back down.
        /// </summary>
        private void UpdateTextAnimationEnded(UpdateTextAnimationArgs args)
        {
            args.ApplyTargetText();

            HudElementScaleUpEnded(args);
        }

        /// <summary>
        /// A non-looping pulse is skipped when the element already has a tween, because the
        /// scale-back multiplies the current scale and overlapping pulses could leave the element
        /// at the wrong size.
        /// </summary>
        private void MakeHudElementScaleUpAndDown(ScaleUpDownArgs scaleUpDownArgs, bool looping)
        {
            if (!looping && iTween.Count(scaleUpDownArgs.Element) > 0)
                return;

            Hashtable hash = iTween.Hash(
                "scale", scaleUpDownArgs.Element.transform.localScale * scaleUpDownArgs.ScaleCoef,
                "time", scaleUpDownArgs.AnimTime);

            // A looping pulse goes back and forth linearly with no completion callback, and it
            // runs until StopHudElementPulseLoop.
            if (looping)
            {
                hash.Add("easetype", iTween.EaseType.linear);
                hash.Add("looptype", iTween.LoopType.pingPong);
            }
            else
            {
                hash.Add("oncomplete", scaleUpDownArgs.AnimEndedMethodName);
                hash.Add("oncompletetarget", gameObject);
                // The argument object is handed back to the completion method by iTween.
                // UpdateTextScaleUpDownValues finds it under this same "oncompleteparams" key.
                hash.Add("oncompleteparams", scaleUpDownArgs);
            }

            iTween.ScaleTo(scaleUpDownArgs.Element, hash);
        }

        private void HudElementScaleUpEnded(ScaleUpDownArgs args)
        {
            // The down scale is computed from the scale at the end of the pulse. For example, 1
            // grows to 1.4 and then 1.4 × (1/1.4) returns it to 1.
            float invertCoef = 1f / args.ScaleCoef;

            Hashtable hash = iTween.Hash(
                "scale", invertCoef * args.Element.transform.localScale,
                "time", args.AnimTime);

            iTween.ScaleTo(args.Element, hash);
        }
        #endregion

        /// <summary>
        /// Places the zoom effect on the front HUD at the given local x and keeps the prefab's y
        /// and z.
        /// </summary>
        public void PlayZoomFightFx(float posX)
        {
            GameObject hudFxPrefab = AssetLoadingUtilities.LoadFxPrefab("FX_HUD_ZoomFight");
            if (hudFxPrefab != null)
            {
                var fx = Instantiate(hudFxPrefab);
                fx.SetLayerRecursively(9/*Ui*/);
                fx.transform.SetParentAsOrigin(ScenesObjects.HudFront.transform);
                Vector3 p = fx.transform.localPosition;
                p.x = posX;
                fx.transform.localPosition = p;

                StartCoroutine(CoPlayHudFx(fx));
            }
        }

        /// <summary>
        /// Waits one frame after Play before polling isPlaying, then destroys the effect once its
        /// particle system stops. An effect without a particle system is destroyed at once.
        /// </summary>
        private System.Collections.IEnumerator CoPlayHudFx(GameObject fx)
        {
            ParticleSystem particleSys = fx.GetComponentInChildren<ParticleSystem>();
            if (particleSys != null)
            {
                particleSys.Play();
                yield return null;
                while (particleSys.isPlaying)
                {
                    yield return null;
                }
            }

            Destroy(fx);
        }

        public void MakeHudElementPulseLooping(GameObject element, float targetScale, float loopDuration)
        {
            MakeHudElementScaleUpAndDown(new ScaleUpDownArgs(element, targetScale, loopDuration), true);
        }

        /// <summary>
        /// Stops every tween on the element and forces its scale to one, whatever scale it had
        /// before the pulse.
        /// </summary>
        public void StopHudElementPulseLoop(GameObject element)
        {
            iTween.Stop(element);
            element.transform.localScale = Vector3.one;
        }

        #region Contextual Rule text
        /// <summary>
        /// The duration is set on the text box before it is shown; the overload without a duration
        /// leaves the box's current duration.
        /// </summary>
        public void ShowContextualRuleText(string txt, float duration)
        {
            Texts.ContextualRuleText.SetDuration(duration);
            ShowContextualRuleText(txt);
        }

        public void ShowContextualRuleText(string txt)
        {
            Texts.ContextualRuleText.ShowTextBox(txt);
        }

        public void HideContextualRuleText()
        {
            Texts.ContextualRuleText.HideTextBox();
        }
        #endregion

        #region Tooltips
        /// <summary>
        /// Returns false and shows nothing when the card has no tips. Otherwise the tip box is
        /// placed beside the card on the side facing the centre.
        /// </summary>
        public bool ShowToolTipForCard(GraphicCard3d card, Vector3 screenPos)
        {
            List<string> tips = card.ComputeTipsList(true);
            bool hasSomethingToDisplay = tips.Count > 0;
            if (hasSomethingToDisplay)
            {
                // first convert screenPos to 3d front world pos
                screenPos.z = -ScenesObjects.HudFrontCamera.transform.position.z;
                screenPos = ScenesObjects.HudFrontCamera.ScreenToWorldPoint(screenPos);

                float graphicCardWorldScale = card.transform.localScale.x;
                // A card on the right (local x above 0) gets its tips 360 units to its left, and a
                // card on the left gets them 360 units to its right.
                screenPos += card.transform.localPosition.x > 0 ? new Vector3(-CardToolTipDecalX, 0, 0) : new Vector3(CardToolTipDecalX, 0, 0);
                screenPos.y += CardToolTipDecalY * graphicCardWorldScale;

                ShowToolTips(screenPos, tips.ToArray());
            }
            return hasSomethingToDisplay;
        }

        /// <summary>
        /// Shows nothing when the rabbid has no status. Otherwise it projects the rabbid through
        /// the arena camera into HUD space and adds the offset, mirrored for rabbids on the
        /// positive-x side.
        /// </summary>
        public void ShowToolTipForRabbid(RabbidCharacter rabbid)
        {
            CharacterStatus status = rabbid.GetCurrentStatus();
            if (status != CharacterStatus.None)
            {
                string s = Strings.GetStatusDescriptionLocalizedText(status);
                Vector3 decal = new Vector3(RabbidToolTipDecalX, RabbidToolTipDecalY, 0f);
                if (rabbid.transform.position.x > 0)
                {
                    decal.x = -decal.x;
                }

                Vector3 screenPos = _arenaCamera.WorldToScreenPoint(rabbid.transform.position);
                screenPos.z = -ScenesObjects.HudFrontCamera.transform.position.z;
                screenPos = ScenesObjects.HudFrontCamera.ScreenToWorldPoint(screenPos) + decal;

                ShowToolTip(screenPos, s);
            }
        }

        public void ShowToolTipForFury(int furyIdx)
        {
            string name = Strings.GetLocalizedCardName(furyIdx);
            string desc = Strings.GetLocalizedCardDescription(furyIdx);
            // The card name is written in bold on the first line, with the description on the line
            // below.
            string s = string.Format("<b>{0}</b>\n{1}", name, desc);

            // The tooltip is centred horizontally at the height of the player's fury button.
            ShowToolTip(new Vector3(0f, Fury.PlayerButton.transform.position.y, 0f), s);
        }

        /// <summary>
        /// Hides both tooltip kinds, so callers do not need to know which one is shown.
        /// </summary>
        public void HideToolTips()
        {
            _tooltipsBox.HideTips();
            _tooltipSingle.HideTextBox();
        }

        private void ShowToolTip(Vector3 position, string txt)
        {
            _tooltipSingle.transform.position = position;
            _tooltipSingle.ShowTextBox(txt);
        }

        /// <summary>
        /// The whole box is moved to the position and then filled with the texts.
        /// </summary>
        private void ShowToolTips(Vector3 position, params string[] txts)
        {
            _tooltipsBox.transform.position = position;
            _tooltipsBox.ShowTips(txts);
        }
        #endregion

        #region ProfileWidgets
        public void SetProfileWidgetsClassAndFury(CharacterClassType ownerClass, CharacterClassType opponentClass, int ownerFury, int opponentFury)
        {
            _playersProfilesModule.SetProfileWidgetsClassAndFury(true, ownerClass, ownerFury);
            _playersProfilesModule.SetProfileWidgetsClassAndFury(false, opponentClass, opponentFury);
        }

        /// <summary>
        /// Statuses are set for both players before the module is shown, so it never appears with
        /// old statuses.
        /// </summary>
        public void ShowProfilesWidgets(CharacterStatus ownerStatus, CharacterStatus opponentStatus)
        {
            _playersProfilesModule.SetProfileStatus(true, ownerStatus);
            _playersProfilesModule.SetProfileStatus(false, opponentStatus);
            _playersProfilesModule.Show();
        }

        public void SetProfileWidgetCardsCount(int cardsCount, bool local)
        {
            _playersProfilesModule.SetProfileCardCount(local, cardsCount);
        }

        public void SetProfileWidgetInGuard(bool inGuard, bool local)
        {
            _playersProfilesModule.SetProfileInGuard(local, inGuard);
        }

        public void HideProfilesWidgets()
        {
            _playersProfilesModule.Hide();
        }

        public void RegisterLongPressPlayerPortraitsListeners(UnityAction longPressHandler, UnityAction pointerUpHandler)
        {
            RegisterLongPressListeners(AvatarZone.PlayerAvatarLongPress, longPressHandler, pointerUpHandler);
        }

        public void RegisterLongPressOpponentPortraitsListeners(UnityAction longPressHandler, UnityAction pointerUpHandler)
        {
            RegisterLongPressListeners(AvatarZone.OpponentAvatarLongPress, longPressHandler, pointerUpHandler);
        }

        /// <summary>
        /// Disables the triggers but keeps their listeners; the null checks allow portraits without
        /// a trigger.
        /// </summary>
        public void DisableLongPressPortraits()
        {
            if (AvatarZone.PlayerAvatarLongPress != null)
            {
                AvatarZone.PlayerAvatarLongPress.enabled = false;
            }
            if (AvatarZone.OpponentAvatarLongPress != null)
            {
                AvatarZone.OpponentAvatarLongPress.enabled = false;
            }
        }

        private void SetProfileWidgetAvatar(Sprite sprite, bool local)
        {
            _playersProfilesModule.SetProfileAvatar(local, sprite);
        }

        private void SetProfileWidgetHealthPoints(int hp, bool local)
        {
            _playersProfilesModule.SetProfileHealthPoints(local, hp);
        }

        private void SetProfileWidgetArmor(int armor, bool local)
        {
            _playersProfilesModule.SetProfileArmor(local, armor);
        }
        #endregion

        #region Loading Screen
        public void RegisterLoadingBackButtonClickedEvent(UnityAction handler)
        {
            _loadingScreen.RegisterBackButtonClickedEvent(handler);
        }

        /// <summary>
        /// These methods pass through to the LoadingScreen found in Awake.
        /// </summary>
        public void ShowLoading(bool on)
        {
            _loadingScreen.Show(on);
        }

        public void ShowLoadingWaitingMessage(string msg, Color color)
        {
            _loadingScreen.ShowWaitingMessage(msg, color);
        }

        public void HideLoadingWaitingMessage()
        {
            _loadingScreen.ShowDefaultWaitingMessage();
        }

        public void ActivateLoadingBackButton(bool on)
        {
            _loadingScreen.ActivateBackButton(on);
        }
        #endregion

        /// <summary>
        /// Clears the mulligan, tooltip, rule text and profile UI, closes the options popup, and
        /// locks the buttons and portrait presses, so no input from the match remains open during
        /// the end-game screens.
        /// </summary>
        public void PrepareHudForEndGame()
        {
            HideMulliganButton();
            HideMulliganTexts();
            HideToolTips();
            HideContextualRuleText();
            HideProfilesWidgets();
            Options.Revoke(); //If options open : close it !
            DisableAllButtons();
            DisableLongPressPortraits();
        }

        /// <summary>
        /// The trigger must not be null. AddListener stacks, so each registration adds one more
        /// call per long press and per pointer up.
        /// </summary>
        private static void RegisterLongPressListeners(LongPressEventTrigger trigger, UnityAction longPressHandler, UnityAction pointerUpHandler)
        {
            trigger.onLongPress.AddListener(longPressHandler);
            trigger.onPointerUp.AddListener(pointerUpHandler);
        }
    }
}
