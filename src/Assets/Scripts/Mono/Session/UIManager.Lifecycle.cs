/*
 * Runs the match UI's scene lifecycle. Awake resets the per-match flags, collects scene references
 * and picks the game-start handler (tutorial or normal). OnEnable and OnDisable add and remove the
 * input, touch, logout, graphic-event, social and game-session handlers. Update does nothing until
 * the game has started, then drains the graphic event queue, refreshes countdowns and highlights
 * the cards the owner can play. Asset loading is a callback chain: HUD, then arena, then
 * characters, each bundle released once its content is instantiated; a failure at any step opens
 * an error popup whose dismissal leaves the session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.DebugClasses;
using Object = UnityEngine.Object;
using Assets.Scripts.DataHolders;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.Missions;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Mono.Session
{
	public partial class UIManager : MonoBehaviour
	{
		/// <summary>
		/// Alpha is on Unity's 0 to 1 scale, so the opponent value is half the owner value.
		/// </summary>
		private const float OwnerTurnTileAlpha = 1f;
		private const float OpponentTurnTileAlpha = 0.5f;

//Inspector fields
		[SerializeField] private SessionCards _sessionCards;
		[SerializeField] private SessionArena _sessionArena;
		[SerializeField] private GameObject _attackOverlay;

		[SerializeField] private float _cameraMaxZoomPosY;
		[SerializeField] private float _cameraMaxZoomPoZ;
		[SerializeField] private float _cameraDecalXOnZoomThreshold;
		[SerializeField] private float _zoomFxDecalX;
		[SerializeField] private float _cameraEndDecalX;
		[SerializeField] private float _cameraEndPosY;
		[SerializeField] private float _cameraEndPosZ;
		[SerializeField] private float _showCardToolTipDelay;
		[SerializeField] private float _hitFxDecalY;
		[SerializeField] private float _hitFxDecalZ;

		/// <summary>
		/// Read only through UpdateLastActionCheck, which Update calls only when
		/// _enableWaitingAnims is set.
		/// </summary>
		[SerializeField] private float[] _waitingThresholds;
		[SerializeField] private bool _enableWaitingAnims;


//Other script references
		private GameSession _gameSession;
		private Assets.Scripts.GraphicEvents.GraphicEventManager _graphicEventManager;
		private GraphicDataBank _graphicDataBank;
		private SessionHUD _sessionHUD;
		private SocialUI _socialUi;

//Session vars
		private ActorType _owner;
		private ActorType _opponent;
		private ActorType _playingActor;

//Characters
		private RabbidCharacter _player1;
		private RabbidCharacter _player2;
		private GhostScript _ghost;
		
//Card display
		private GraphicCard3d _selectedCard;
		private FxManager _fxManager;

		private MatchInfoHolder _matchInfoHolder;

//Waiting
		private float _lastActionTime;
		/// <summary>
		/// Awake sets this to -1, which is below every valid index of _waitingThresholds.
		/// </summary>
		private int _currentLastActionThreshold;

		private DebugUI _debugUI;
	  	
		private bool _hasCurrentClick;
		private bool _hasCurrentClickOutsideWoundPile;

		private bool _isMovingRabbid;
		private bool _isPanningSlot;

		private bool _endTurnRequestedByPlayer;
		private bool _commandsSendingBlocked; 
	  
		private bool _hasGameStarted;
		private bool _hasGameEnded;
		private bool _hasGivenUp;

		private bool _skipMulligan;

		private bool _forceZoomCameraOnHit;

		private bool _hasRanOutOfTime;

		private bool _waitingForCardPlayed;

		private IEnumerator _currentCardLongPressCoroutine;
		private GameResultInfos _gameResultInfos;

		/// <summary>
		/// Created in Awake, so other components can add listeners only after this object's Awake
		/// has run.
		/// </summary>
		public UnityEvent EndGameEvent
		{
			get;
			private set;
		}

	  	private UIManager.EEndSequenceStep _endSequenceStep;
	  	private SessionAssetsLoader _assetsLoader;
	  	private UIManager.UIPlayerInfo[] _playersInfo;
	    /// <summary>
	    /// Initial capacity of 5 only presizes the list; more missions can still be added.
	    /// </summary>
	    private List<Mission> _endGameCompletedMissions;

		private void Awake()
        {
          	_hasGameStarted = false;
            _hasGameEnded = false;
            _hasGivenUp = false;
            _isMovingRabbid = false;
            _isPanningSlot = false;

            _forceZoomCameraOnHit = false;
			_hasCurrentClickOutsideWoundPile = false;
            _hasRanOutOfTime = false;
            _waitingForCardPlayed = false;

            _currentLastActionThreshold = -1;

            // This can be null. OnEnable, OnDisable and Update check for null before using the
            // session, but the start-handler registration below does not.
            _gameSession = Menu.ClientGameSession;
            _graphicEventManager = new Assets.Scripts.GraphicEvents.GraphicEventManager();
            _graphicDataBank = GraphicDataBank.Instance;
          	// FindObjectOfType returns null when the scene has no such object; the social UI is
          	// the only one of these that later code null-checks.
          	_fxManager = FindObjectOfType<FxManager>();
          	_matchInfoHolder = FindObjectOfType<MatchInfoHolder>();
          	_socialUi = FindObjectOfType<SocialUI>();
	        _debugUI = FindObjectOfType<DebugUI>();
	        // A tutorial later forces this to true in InitTutorialUiManager, whatever the debug
	        // constant says.
	        _skipMulligan = DebugConstants.ForceSkipMulligan;

            _endTurnRequestedByPlayer = false;

            EndGameEvent = new UnityEvent();
            _endGameCompletedMissions = new List<Mission>(5);
      
            SetLastActionTime(-1);

          	// Unity calls Awake before OnEnable on the same component, so _owner is already set
          	// when OnEnable passes it to HasAlreadyPerformedMulligan.
          	InitOwner();
          	CreatePlayersInfo();
          	// Must run here because Update uses _sessionCards to highlight or unlight hand cards
          	// every frame once the game starts.
          	_sessionCards.Initialize();

            InitializeZoomedSlotCards();
            
            // Exactly one start handler is registered, so a tutorial match never runs
            // StartGameHandler and a normal match never runs StartTutorialHandler.
            if(Menu.IsTutorialGame())
            {
	           _gameSession.RegisterGameStartedHandler(StartTutorialHandler);
            }
            else
            {
	            _gameSession.RegisterGameStartedHandler(StartGameHandler);
            }
      }

		/// <summary>
		/// Start runs after Awake and OnEnable, so every event handler is already attached when
		/// asset preparation begins and when the map-loaded notice reaches Menu.
		/// </summary>
		private void Start()
		{
			SetCardsCameraSize();
			PrepareAssetBundlesForBwattle();

			Menu.OnGameMapLoaded();

			// Both actor types are checked, so the disconnection state of either player is
			// reflected from the first frame.
			CheckPlayerDisconnection(ActorType.Player1);
			CheckPlayerDisconnection(ActorType.Player2);
		}

      	/// <summary>
      	/// The subscriptions before the session null check work even without a game session;
      	/// everything after it needs one.
      	/// </summary>
      	private void OnEnable()
		{
          	InputEventsHandler.CardTapped += CardTappedHandler;
          	InputEventsHandler.SlotTapped += SlotTappedHandler;
          	InputEventsHandler.SlotDown += SlotDownHandler;
			InputEventsHandler.SlotUp += SlotUpHandler;
			InputEventsHandler.SlotPanBegan += SlotPanBeganHandler;
          	InputEventsHandler.SlotPanned += SlotPannedHandler;
			InputEventsHandler.SlotInvalidPanned += SlotInvalidPannedHandler;
          	InputEventsHandler.CharacterPressed += CharacterPressedHandler;
          	InputEventsHandler.CharacterStatusLongPressed += CharacterStatusLongPressedHandler;
			InputEventsHandler.CharacterStatusReleased += CharacterStatusReleasedHandler;
			
			TouchScript.TouchManager.Instance.TouchesEnded += TouchesEndedHandler;
			// Touch begin and touch move are both routed to TouchesMovedHandler, so a new touch is
			// handled like a move.
			TouchScript.TouchManager.Instance.TouchesBegan += TouchesMovedHandler;
			TouchScript.TouchManager.Instance.TouchesMoved += TouchesMovedHandler;

			Menu.ClientProfileSession.LogoutDetected += OnLogoutDetected;
          	
            _graphicEventManager.LastEventTreatedEvent += OnLastGraphicEventEnded;
            _graphicEventManager.FirstEventAddedEvent += OnGraphicEventSequenceStarted;

	        // Social UI is optional in the scene, and OnDisable uses the same null check so
	        // listeners are removed only where they were added.
	        if (_socialUi != null)
	        {
		        _socialUi.OpenCloseAnimationEndedEvent.AddListener(SocialUiOpenCloseAnimationEndedHandler);
		        _socialUi.InvitationSentAction += SocialInvitationSentHandler;
		        _socialUi.InvitationSentErrorAction += SocialInvitationSentErrorHandler;
		        _socialUi.RemoveFriendAction += SocialRemoveFriendHandler;
		    }

          	if (_gameSession == null)
		    {
		        return;
		    }
			
			_gameSession.RegisterCharacterMovedHandler(CharacterMoveHandler);
          	_gameSession.RegisterCharacterPushbackedHandler(CharacterPushbackedHandler);
		  	_gameSession.RegisterMovesUpdatedHandler(MovesUpdatedHandler);
          	
		  	_gameSession.RegisterCharacterTeleportedHandler(RabbidTeleportHandler);
		  	_gameSession.RegisterCharacterRotatedHandler(RabbidRotateHandler);

            _gameSession.RegisterCardPlayedHandler(CardPlayedHandler);
		  	_gameSession.RegisterCardCycledHandler(CardCycledHandler);
			_gameSession.RegisterStatusChangedHandler(StatusChangedHandler);

            // The card-drawn handler is added here only if the owner has already mulliganed or the
            // match is a tutorial; otherwise draws are not forwarded to CardDrawnHandler from this
            // method.
            if (_gameSession.HasAlreadyPerformedMulligan(_owner) || Menu.IsTutorialGame())
            {
                _gameSession.RegisterCardDrawnHandler(CardDrawnHandler);
            }

			_gameSession.RegisterCardRemovedFromBoardHandler(CardRemovedFromBoardHandler);
		  	_gameSession.RegisterCardPaidAbilityActivatedHandler(CardPaidAbilityActivatedHandler);
		  	_gameSession.RegisterCardDurabilityUpdatedHandler(CardDurabilityUpdatedHandler);
		  	_gameSession.RegisterCardFadingUpdatedHandler(CardFadingUpdatedHandler);
			_gameSession.RegisterCardEffectTriggeredHandler(CardEffectTriggeredHandler);
		  	_gameSession.RegisterCardDiscardedHandler(CardDiscardedHandler);
		  	_gameSession.RegisterCardHealedHandler(CardHealedHandler);
		  	_gameSession.RegisterCardStatusChangedHandler(CardStatusChangedHandler);
			_gameSession.RegisterStatModifierCreatedHandler(StatModifierCreatedHandler);
		  	_gameSession.RegisterStatModifierDestroyedHandler(StatModifierDestroyedHandler);
          	
		  	_gameSession.RegisterDrawPileEmptiedHandler(DrawPileEmptiedHandler);

	        _gameSession.RegisterGameEndedHandler(GameEndedHandler);
	        _gameSession.RegisterMissionCompletedHandler(MissionCompletedHandler);

		  	_gameSession.RegisterAttackStartedHandler(AttackStartedHandler);
		  	_gameSession.RegisterAttackEndedHandler(AttackEndedHandler);
		  	
		  	_gameSession.RegisterHitReceived(HitReceivedHandler);
		  	_gameSession.RegisterCharacterDamaged(CharacterDamagedHandler);
		  	_gameSession.RegisterDamageBlocked(DamageBlockedHandler);
		  	_gameSession.RegisterDamageAbsorbed(DamageAbsorbedHandler);
            _gameSession.RegisterGuardStatusModifiedHandler(GuardModifiedHandler);
          	
		  	_gameSession.RegisterCharacterHealed(CharacterHealedHandler);
			
		  	_gameSession.RegisterArmorUpdated(ArmorUpdatedHandler);

		  	_gameSession.RegisterEnergyUnlockedHandler(EnergyUnlockedHandler);
		  	_gameSession.RegisterEnergyUpdatedHandler(EnergyUpdatedHandler);

		  	_gameSession.RegisterFuryUnleashedHandler(FuryUnleashedHandler);

		  	_gameSession.RegisterWeaponModifiedHandler(WeaponModifiedHandler);

		  	_gameSession.RegisterMulliganPerformedHandler(MulliganPerformedHandler);
		  	
		  	_gameSession.RegisterPlayerDisconnectedHandler(PlayerDisconnectedHandler);
		  	_gameSession.RegisterPlayerReconnectedHandler(PlayerReconnectedHandler);
		  	
		  	_gameSession.RegisterTrapInstalledHandler(TrapInstalledHandler);
		  	_gameSession.RegisterTrapDisappearedHandler(TrapDisappearedHandler);
       }
         
         /// <summary>
         /// Mirrors OnEnable so the session and static input events keep no references to this
         /// component after it is disabled. It also removes the turn-began and turn-ended handlers,
         /// which OnEnable does not add.
         /// </summary>
         private void OnDisable()
        {
          	InputEventsHandler.CardTapped -= CardTappedHandler;
          	InputEventsHandler.SlotTapped -= SlotTappedHandler;
          	InputEventsHandler.SlotDown -= SlotDownHandler;
			InputEventsHandler.SlotUp -= SlotUpHandler;
			InputEventsHandler.SlotPanBegan -= SlotPanBeganHandler;
          	InputEventsHandler.SlotPanned -= SlotPannedHandler;
			InputEventsHandler.SlotInvalidPanned -= SlotInvalidPannedHandler;
          	InputEventsHandler.CharacterPressed -= CharacterPressedHandler;
			InputEventsHandler.CharacterStatusLongPressed -= CharacterStatusLongPressedHandler;
			InputEventsHandler.CharacterStatusReleased -= CharacterStatusReleasedHandler;
			
			// TouchManager.Instance is read into a local and null-checked because it may not exist
			// while the scene is tearing down.
			TouchScript.ITouchManager touchManager = TouchScript.TouchManager.Instance;
			if (touchManager != null)
			{
				touchManager.TouchesEnded -= TouchesEndedHandler;
				touchManager.TouchesBegan -= TouchesMovedHandler;
				touchManager.TouchesMoved -= TouchesMovedHandler;
			}

			Menu.ClientProfileSession.LogoutDetected -= OnLogoutDetected;

            // Same null check as for the social UI; the graphic event manager is created in Awake.
            if(_graphicEventManager != null)
            {
                _graphicEventManager.LastEventTreatedEvent -= OnLastGraphicEventEnded;
                _graphicEventManager.FirstEventAddedEvent -= OnGraphicEventSequenceStarted;
            }

	        if (_socialUi != null)
	        {
		        _socialUi.OpenCloseAnimationEndedEvent.RemoveListener(SocialUiOpenCloseAnimationEndedHandler);
		        _socialUi.InvitationSentAction -= SocialInvitationSentHandler;
		        _socialUi.InvitationSentErrorAction -= SocialInvitationSentErrorHandler;
		        _socialUi.RemoveFriendAction -= SocialRemoveFriendHandler;
	        }

          	if (_gameSession == null)
		    {
		        return;
            }
          	
            _gameSession.UnregisterMovesUpdatedHandler(MovesUpdatedHandler);
          	_gameSession.UnregisterCharacterMovedHandler(CharacterMoveHandler);
          	_gameSession.UnregisterCharacterPushbackedHandler(CharacterPushbackedHandler);
          	_gameSession.UnregisterCharacterTeleportedHandler(RabbidTeleportHandler);
          	_gameSession.UnregisterCharacterRotatedHandler(RabbidRotateHandler);
          
          	_gameSession.UnregisterStatusChangedHandler(StatusChangedHandler);

	        _gameSession.UnregisterCardPlayedHandler(CardPlayedHandler);
		  	_gameSession.UnregisterCardCycledHandler(CardCycledHandler);
			// Removed regardless of whether OnEnable registered it, since the mulligan condition
			// may have changed since then.
			_gameSession.UnregisterCardDrawnHandler(CardDrawnHandler);

		  	_gameSession.UnregisterCardRemovedFromBoardHandler(CardRemovedFromBoardHandler);
		  	_gameSession.UnregisterCardPaidAbilityActivatedHandler(CardPaidAbilityActivatedHandler);
		  	_gameSession.UnregisterCardDurabilityUpdatedHandler(CardDurabilityUpdatedHandler);
		  	_gameSession.UnregisterCardFadingUpdatedHandler(CardFadingUpdatedHandler);
			_gameSession.UnregisterCardEffectTriggeredHandler(CardEffectTriggeredHandler);
		  	_gameSession.UnregisterCardDiscardedHandler(CardDiscardedHandler);
		  	_gameSession.UnregisterCardHealedHandler(CardHealedHandler);
		  	_gameSession.UnregisterCardStatusChangedHandler(CardStatusChangedHandler);
			_gameSession.UnregisterStatModifierCreatedHandler(StatModifierCreatedHandler);
		  	_gameSession.UnregisterStatModifierDestroyedHandler(StatModifierDestroyedHandler);

		  	_gameSession.UnregisterDrawPileEmptiedHandler(DrawPileEmptiedHandler);

	        _gameSession.UnregisterGameEndedHandler(GameEndedHandler);
	        _gameSession.UnregisterMissionCompletedHandler(MissionCompletedHandler);

		  	_gameSession.UnregisterAttackStartedHandler(AttackStartedHandler);
		  	_gameSession.UnregisterAttackEndedHandler(AttackEndedHandler);
		  	
		  	_gameSession.UnregisterHitReceived(HitReceivedHandler);
		  	_gameSession.UnregisterCharacterDamaged(CharacterDamagedHandler);
		  	_gameSession.UnregisterDamageBlocked(DamageBlockedHandler);
		  	_gameSession.UnregisterDamageAbsorbed(DamageAbsorbedHandler);
            _gameSession.UnregisterGuardStatusModifiedHandler(GuardModifiedHandler);
          	
		  	_gameSession.UnregisterCharacterHealed(CharacterHealedHandler);
		  	
		  	_gameSession.UnregisterPlayerTurnBeganHandler(PlayerTurnBeganHandler);
		  	_gameSession.UnregisterPlayerTurnEndedHandler(PlayerTurnEndedHandler);
          	
		  	_gameSession.UnregisterArmorUpdated(ArmorUpdatedHandler);

		  	_gameSession.UnregisterEnergyUnlockedHandler(EnergyUnlockedHandler);
		  	_gameSession.UnregisterEnergyUpdatedHandler(EnergyUpdatedHandler);

		  	_gameSession.UnregisterFuryUnleashedHandler(FuryUnleashedHandler);

		  	_gameSession.UnregisterWeaponModifiedHandler(WeaponModifiedHandler);

		  	_gameSession.UnregisterMulliganPerformedHandler(MulliganPerformedHandler);

            _gameSession.UnregisterPlayerDisconnectedHandler(PlayerDisconnectedHandler);
			_gameSession.UnregisterPlayerReconnectedHandler(PlayerReconnectedHandler);
		  	
			_gameSession.UnregisterTrapInstalledHandler(TrapInstalledHandler);
		  	_gameSession.UnregisterTrapDisappearedHandler(TrapDisappearedHandler);
        }
	    
        /// <summary>
        /// The disconnection popup is refreshed every frame, before the started check, so it can
        /// appear during loading.
        /// </summary>
        private void Update()
        {
            DisplayDisconnectionPopup();
          	
	        if (_gameSession == null || !_hasGameStarted)
	        {
		        return;
	        }

            // Graphic events are processed only after the game starts, one TreatGraphicEvents pass
            // per frame.
            _graphicEventManager.TreatGraphicEvents();
            DisplayMulliganCountdown();
            DisplayTurnCountdown();
            // When waiting animations are disabled in the inspector, the idle-time check is
            // skipped entirely.
            if (_enableWaitingAnims)
            {
                UpdateLastActionCheck();
            }

          	// Playable cards are highlighted each frame on the owner's turn. While a played card
          	// awaits confirmation, or during the opponent's turn, the hand is unlit instead.
          	if(IsPlaying(_owner) && !_waitingForCardPlayed)
            {
                IEnumerable<Card> playableCards = _gameSession.GetPlayableCards(_owner);
                    _sessionCards.HighlightPlayableCards(playableCards);
            }
            else
            {
                _sessionCards.UnlightHandCards();
            }
        }

	    /// <summary>
	    /// Starts the loading chain. The loader is stored in a field because each completion
	    /// handler uses it to release its bundle and request the next load.
	    /// </summary>
	    private void LoadNeededAssets(CharacterClassType player1, CharacterClassType player2, EArena arena)
        {
	    	_assetsLoader = new SessionAssetsLoader(player1, player2, arena);

            _assetsLoader.LoadHudAssets(HudAssetsLoadedHandler);
	    }
      
	    /// <summary>
	    /// The HUD must exist before the arena step, and the tutorial UI manager is set up only
	    /// after the HUD is instantiated.
	    /// </summary>
	    private void HudAssetsLoadedHandler(bool error)
        {
            if (!error)
            {
                InitSessionHud();

	            if (Menu.IsTutorialGame())
	            {
		            InitTutorialUiManager();
	            }

	            // The HUD bundle is released only after InitSessionHud has instantiated its
	            // prefab, because that function loads from this bundle.
	            _assetsLoader.ReleaseHudBundle();
	            _assetsLoader.LoadArenaAssets(ArenaAssetsLoadedHandler);
	        }
            else
            {
	            ShowAssetsErrorPopup();
            }
        }

	    /// <summary>
	    /// Second step of the chain: builds the arena and its board tiles, then frees the arena
	    /// bundles before requesting character assets.
	    /// </summary>
	    private void ArenaAssetsLoadedHandler(bool error) 
        {
            if (!error) 
            {
				InitializeArena();
				InitializeBoardTiles();

	            _assetsLoader.ReleaseArenaBundles();
	            _assetsLoader.LoadCharactersAssets(CharactersAssetsLoadedHanlder);
	        }
            else
            {
	            ShowAssetsErrorPopup();
            }
        }

	    /// <summary>
	    /// Last step: the rabbid characters are created before their bundles are released, then
	    /// OnAssetsLoaded ends the chain.
	    /// </summary>
	    private void CharactersAssetsLoadedHanlder(bool error) 
        {
            if (!error) 
            {
                InitializeRabbids();
	            _assetsLoader.ReleaseCharactersBundles();
				OnAssetsLoaded();
            }
            else 
            {
                ShowAssetsErrorPopup();
            }
        }

	    /// <summary>
	    /// Readiness is reported only after every asset step has succeeded; an error at any step
	    /// stops the chain before this call.
	    /// </summary>
	    private void OnAssetsLoaded()
	    {
	    	NotifyClientReadiness();

		    // The loading screen is hidden here only when a disconnection popup is shown or has
		    // been requested; otherwise it stays up.
		    if (_sessionHUD.PlayerDisconnectionPopupInst.IsDisplayed || _sessionHUD.PlayerDisconnectionPopupInst.OpeningRequested)
		    {
			    _sessionHUD.ShowLoading(false);
		    }
	    }

	    /// <summary>
	    /// The popup's only action leaves the game session, so a failed asset load never continues
	    /// into the match.
	    /// </summary>
	    private void ShowAssetsErrorPopup()
        {
            var popup = GenericPopup.OpenPopupError(Localization.Strings.Get(StringID.MESSAGE_ERROR_FAIL_TO_LOAD_RESSOURCE));
			popup.SetDismissAction(LeaveGameSession, Localization.Strings.Get(StringID.GENERAL_BTN_OK));
	    }

	    private void InitSessionHud()
        {
            // Synchronous load from the HUD bundle. The loaded prefab is then instantiated, and
            // the copy, not the prefab, is kept in _sessionHUD.
            SessionHUD sessionHUD = AssetBundleManager.LoadAssetSync<SessionHUD>(EAssetBundle.hud, "HUD");
            _sessionHUD = Instantiate(sessionHUD);
			_sessionHUD.SetArenaCamera(_sessionArena.MainCamera);
          	// Both mana icon areas start hidden.
          	_sessionHUD.ActivateManaIconAreas(false, false);
            _sessionHUD.InitializeAvatarImages(_matchInfoHolder.PlayerClass, _matchInfoHolder.OpponentClass);
          	_sessionHUD.InitializePlayersNames(_matchInfoHolder.PlayerName, _matchInfoHolder.OpponentName);

	        // The last argument is true for the local player's entry and false for the opponent's.
	        _sessionHUD.InitializePlayerRankAndPosition(Menu.ClientProfileSession.Rank, Menu.ClientProfileSession.Position, true);

	        // Solo games have no opponent rank or position, so only the local player's is shown.
	        if (!Menu.IsSoloGame())
	        {
		        _sessionHUD.InitializePlayerRankAndPosition(_matchInfoHolder.OpponentRank, _matchInfoHolder.OpponentPosition, false);
	        }
	        
	        // The quit-confirmation request is handed to the HUD's options button handler.
	        MsdkHandler.Instance.SetQuitConfirmationPopupHandler(_sessionHUD.OptionsButtonHandler);
	    }
//Tutorial
        private void InitTutorialUiManager()
        {
	        InstantiateTutorialUIManager();

            // Tutorials skip the mulligan and mark both players as having mulliganed already, so
            // nothing waits on a mulligan step.
            _skipMulligan = true;
            OwnerInfo.HasPerformedMulligan = OpponentInfo.HasPerformedMulligan = true;
        }
   }
}
