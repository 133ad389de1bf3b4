/*
 * Builds the battle scene for a session and keeps its HUD in step with the game session. The init
 * methods read the match info to spawn the arena, both characters, the owner's ghost and the
 * per-player UI info, and they bind HUD slots and buttons. Session event handlers then turn game
 * events into callbacks queued on _graphicEventManager. Each callback updates the HUD or scene and
 * then signals OnEventDone, or hands the GraphicEvent to a HUD or slot method that finishes it, so
 * the queue can move on. InitOwner must run first, because nearly every method maps an event actor
 * to the player or opponent side by comparing it with _owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// Manage Session UI based on information from GameSession.
    /// </summary>
	public partial class UIManager : MonoBehaviour
	{
		#region Init

		/// <summary>
		/// Instantiates the tutorial UI manager
		/// </summary>
		void InstantiateTutorialUIManager()
		{
			const string TUTO_POPUP_MANAGER_PATH = "Tutorial/TutorialUIManager";
			TutorialUIManager tutorialPopupManagerPrefab = Resources.Load<TutorialUIManager>(TUTO_POPUP_MANAGER_PATH);
			
			// Resources.Load returns null when no asset exists at the path, so a missing prefab
			// only logs an error and the session runs without tutorial popups.
			if (tutorialPopupManagerPrefab != null)
			{
				TutorialUIManager tutorialPopupManagerInstance = GameObject.Instantiate<TutorialUIManager>(tutorialPopupManagerPrefab);

				// Link popup events to session events
				tutorialPopupManagerInstance.RequestEndSessionEvent.AddListener(LeaveGameSession);
				// The wiring goes both ways: the tutorial can ask the session to end, and the end
				// of the session tells the tutorial to leave.
				EndGameEvent.AddListener(tutorialPopupManagerInstance.LeaveTutorialSession);
			}
			else
			{
				Debug.LogError("Cannot find the tutorial ui manager prefab following path Resources/" + TUTO_POPUP_MANAGER_PATH);
			}
		}

		/// <summary>
		/// The buttons stay disabled until the game flow enables them. AddListener appends
		/// handlers, so a second call would attach every handler twice.
		/// </summary>
		private void PrepareHudForStart()
		{
			_sessionHUD.Buttons.EndTurnButton.interactable = false;
			_sessionHUD.Buttons.OptionsButton.interactable = false;
			_sessionHUD.Buttons.WoundPileButton.interactable = false;

			_sessionHUD.Buttons.WoundPileButton.onClick.AddListener(WoundPileButtonHandler);
			// The back and front wound pile buttons share one handler.
			_sessionHUD.Buttons.WoundPileButtonFront.onClick.AddListener(WoundPileButtonHandler);
			_sessionHUD.Buttons.OptionsButton.onClick.AddListener(SettingsButtonHandler);
			_sessionHUD.Buttons.MulliganConfirmButton.onClick.AddListener(MulliganConfirmButtonHandler);
			_sessionHUD.Buttons.EndTurnButton.onClick.AddListener(EndTurnButtonHandler);
			
			_sessionHUD.Options.CloseButton.onClick.AddListener(CloseSettingsButtonHandler);
			_sessionHUD.Options.LeaveActionButton.onClick.AddListener(OptionsConcedeButtonHandler);
			
			// Seeds the opponent hand counter. Later changes come through UpdateCardsCounter.
			_sessionHUD.SetOpponentHandSize(_gameSession.GetCardsInHandCount(_opponent));
		}

        /// <summary>
        /// Reads both classes and the arena from the match info and passes them to
        /// LoadNeededAssets.
        /// </summary>
        private void PrepareAssetBundlesForBwattle()
        {
            CharacterClassType playerClass = _matchInfoHolder.PlayerClass;
            CharacterClassType opponentClass = _matchInfoHolder.OpponentClass;
            EArena arena = _matchInfoHolder.Arena;

            LoadNeededAssets(playerClass, opponentClass, arena);
        }

		private void SetCardsCameraSize()
		{
			// Rescaling happens only on 4:3 or near-4:3 screens. Other ratios keep the scale and
			// camera size set in the scene.
			if (ScreenUtils.Is43OrAlmost)
			{
				var resolutionStuff = _graphicDataBank.ResolutionStuff;

				_sessionCards.GraphicMulligan.ApplyScaleFactor(resolutionStuff.MulliganCardsFactor4_3);
				_sessionCards.GraphicHand.ApplyScaleFactor(resolutionStuff.HandFactor4_3);
				_sessionCards.MainCamera.orthographicSize = resolutionStuff.CameraSize4_3;
			}
		}

		private void InitOwner()
		{
			// Sets the local player as the owner and the other actor as the opponent. Every later
			// "== _owner" test depends on these two fields.
			_owner = Menu.DetermineHostedPlayer();
			_opponent = _owner.GetOtherPlayer();

			if (Menu.IsReplayGame())
			{
				// In a replay, _commandsSendingBlocked is raised here.
				_commandsSendingBlocked = true;
			}
		}

		private void CreatePlayersInfo()
		{
			// One entry per player. GetPlayerInfo picks the matching entry.
			_playersInfo = new UIPlayerInfo[2] { new UIPlayerInfo(), new UIPlayerInfo() };
		}

		private void InitializeArena()
		{
			GameObject arenaEnvironmentObject = AssetLoadingUtilities.LoadArenaPrefab(_matchInfoHolder.Arena);
			_sessionArena.SetArenaEnvironment(GameObject.Instantiate(arenaEnvironmentObject));
		}
		
		private void InitializeMusic()
		{
			SoundManager.Instance.SetSwitch("ArenaType", _matchInfoHolder.Arena.ToString(), SoundManager.Instance.gameObject);
			SoundManager.Instance.PlaySound(GameSound.MulliganEnter);
		}
			
		private void InitializeBoardTiles()
		{
			// When the local player is Player2, the tile order is reversed.
			// InitializeRabbidCharacter indexes BoardTiles with the session's position, so this
			// must run before the characters are placed.
			if (_owner == ActorType.Player2)
			{
				_sessionArena.BoardTiles.Reverse();
			}
		}
		
		private void InitializeRabbids()
		{
			// Both characters must exist before the code below runs, because GetRabbid and
			// InitializeGhost read _player1 and _player2.
			InitializeRabbidCharacter(ActorType.Player1);
			InitializeRabbidCharacter(ActorType.Player2);

			CharacterClassType playerCharacterClassType = _matchInfoHolder.PlayerClass;
			CharacterClassType opponentCharacterClassType = _matchInfoHolder.OpponentClass;

			// When both sides use the same class, the opponent gets the alternate material so the
			// two models can be told apart.
			if (playerCharacterClassType == opponentCharacterClassType)
			{
				GetRabbid(_opponent).SetAlternatMaterial();
			}

			InitializeGhost();

			InitializePlayerHitInfo(_owner, playerCharacterClassType);
			InitializePlayerHitInfo(_opponent, opponentCharacterClassType);
		}

		/// <summary>
		/// Initializes a character visual representation.
		/// </summary>
		private void InitializeRabbidCharacter(ActorType player)
		{
			// Passing true selects the local player's class and false selects the opponent's.
			CharacterClassType characterClassType = _matchInfoHolder.GetClass(player == _owner);
			RabbidCharacter characterPrefab = AssetLoadingUtilities.LoadCharacterPrefab(characterClassType);

			RabbidCharacter rabbidCharacter = GameObject.Instantiate(characterPrefab);
			if (rabbidCharacter != null)
			{
				// The parent root follows the Player1/Player2 slot, but facing follows ownership.
				// The owner gets yaw -90 with direction factor -1, and the opponent gets yaw 90
				// with factor 1.
				rabbidCharacter.transform.SetParent((player == ActorType.Player1) ? _sessionArena.PlayerRoot : _sessionArena.OpponentRoot);
				rabbidCharacter.transform.eulerAngles = new Vector3(0, (player == _owner) ? -90 : 90, 0);
				rabbidCharacter.SetDirectionFactor(player == _owner ? -1 : 1);

				// Character instances
				rabbidCharacter.CurrentPosition = _gameSession.GetCharacterPosition(player);
				// The session's position index picks the board tile whose world position becomes
				// the starting point.
				rabbidCharacter.InitPosition(_sessionArena.BoardTiles[rabbidCharacter.CurrentPosition].transform.position);

				// The instance is stored by actor slot, not by ownership.
				if (player == ActorType.Player1)
					_player1 = rabbidCharacter;
				else
					_player2 = rabbidCharacter;
			}
		}

		/// <summary>
		/// Creates a copy of the character that drives the owner's animator, sits under the owner's
		/// root and starts hidden.
		/// </summary>
		private void InitializeGhost()
		{
			RabbidCharacter ownerRabbid = GetRabbid(_owner);

			GhostScript ghost = AssetLoadingUtilities.LoadGhostPrefab();
			_ghost = GameObject.Instantiate(ghost);

			_ghost.SetPlayerAnimator(ownerRabbid.RabbidAnimator);
			_ghost.transform.position = _player1.transform.position;
			_ghost.transform.SetParent((_owner == ActorType.Player1) ? _sessionArena.PlayerRoot : _sessionArena.OpponentRoot);
			_ghost.gameObject.SetActive(false);
		}

		/// <summary>
		/// Copies the class's high-damage threshold and favorite weapon from the class database
		/// into that player's UI info.
		/// </summary>
		private void InitializePlayerHitInfo(ActorType player, CharacterClassType classType)
		{
			UIPlayerInfo uiPlayerInfo = GetPlayerInfo(player);

			CharacterClass characterClass = Globals.CharacterClassesDatabase.GetCharacterClass(classType);
			uiPlayerInfo.HighDamageThreshold = characterClass.HighDamageThreshold;
			uiPlayerInfo.FavoriteWeapon = characterClass.FavoriteWeapon;
		}

		private void InitializePlayersStats()
		{
			// The boolean tells which profile widget to update: true for the owner and false for
			// the opponent.
			_sessionHUD.SetProfileWidgetCardsCount(_gameSession.GetDrawPile(_owner).Count(), true);
			_sessionHUD.SetProfileWidgetCardsCount(_gameSession.GetDrawPile(_opponent).Count(), false);
			
			_sessionHUD.SetInitialHealth(_gameSession.GetCharacterLife(_owner), _gameSession.GetCharacterLife(_opponent));
			// Both armor displays start at zero.
			UpdateArmors(0, 0);
		}

		private void InitializeMovesPoint()
		{
			_sessionHUD.UpdateMovesCount(_gameSession.GetCharacterRemainingMoves(_owner), true);
			_sessionHUD.UpdateMovesCount(_gameSession.GetCharacterRemainingMoves(_opponent), false);
		}
		
		private void InitializeInputListeners()
		{
			_sessionHUD.RegisterActivateFuryListener(FuryButtonPannedAndReleasedHandler);

			// The player and opponent fury long-presses share one release handler, as do the two
			// portrait long-presses below.
			_sessionHUD.RegisterPlayerFuryLongPressListener(PlayerFuryButtonLongPressedHandler, FuryButtonLongPressReleasedHandler);
			_sessionHUD.RegisterOpponentFuryLongPressListener(OpponentFuryButtonLongPressedHandler, FuryButtonLongPressReleasedHandler);
			
			_sessionHUD.RegisterLongPressPlayerPortraitsListeners(PlayerAvatarLongPressedHandler, AvatarReleasedHandler);
			_sessionHUD.RegisterLongPressOpponentPortraitsListeners(OpponentAvatarLongPressedHandler, AvatarReleasedHandler);
		}

		private void NotifyClientReadiness()
		{
			// Addressed from the owner to the server.
			var readinessCommand = new NotifyClientIsReadyCommand { Sender = _owner, Receiver = ActorType.Server };
			SendCommand(readinessCommand);
		}

		/// <summary>
		/// Binds each logic slot to every HUD slot of the same type on that side and resets it to
		/// its empty look. A HUD slot whose type matches no logic slot is left as it was.
		/// </summary>
		private void AssignSlots()
		{
			IEnumerable<Slot> ownerSlots = _gameSession.GetSlots(_owner);
			foreach (Slot slot in ownerSlots)
			{
				foreach(GraphicSlot graphicSlot in _sessionHUD.Slots.PlayerSlotsList)
				{
					if (graphicSlot.Type == slot.Type)
					{
						graphicSlot.LogicSlot = slot;
						graphicSlot.SetEmptyState();
					}
				}
			}
			
			IEnumerable<Slot> opponentSlots = _gameSession.GetSlots(_opponent);
			foreach (Slot slot in opponentSlots)
			{
				foreach(GraphicSlot graphicSlot in _sessionHUD.Slots.OpponentSlotsList)
				{
					if (graphicSlot.Type == slot.Type)
					{
						graphicSlot.LogicSlot = slot;
						graphicSlot.SetEmptyState();
					}
				}
			}
		}

		private void InitializeZoomedSlotCards()
		{
			_sessionCards.InitializeZoomedSlotCards();
		}

		#endregion // Init
		
		#region Game Session Events

		#region Moves and Fury Lights

		/// <summary>
		/// Plays the gain-move sound only for a positive gain caused by a card or fury effect. A
		/// move change with any other cause just updates the counter.
		/// </summary>
		private void SetPlayerMovesCount(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as MovesUpdatedArgs;
			if (args != null)
			{
				if (args.MoveCause == GameEventCause.CardOrFuryEffect && args.Amount > 0)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsGainMove);
				}
				_sessionHUD.UpdateMovesCount(args.RemainingMoves, args.EventActor == _owner);
			}

			// Called even when the args are of another type, so the graphic queue never waits on
			// this event.
			graphicEvent.OnEventDone();
		}

		private void SyncFuryLightsWithSlots(GraphicEvent graphicEvent)
		{
			// The event actor picks which side's fury lights are resynced.
			if (graphicEvent.Args.EventActor == _owner)
				_sessionHUD.SyncPlayerFuryLightsWithSlots();
			else
				_sessionHUD.SyncOpponentFuryLightsWithSlots();

			graphicEvent.OnEventDone();
		}

		private void SyncFuryLightWithSlot(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardPlayedArgs;
			// Needs CardPlayedArgs with a slot. Otherwise the event only completes.
			if (args != null && args.Slot != null)
			{
				_sessionHUD.SyncFuryLightWithSlot(args.Slot, args.EventActor == _owner);
			}

			graphicEvent.OnEventDone();
		}

		#endregion // Moves and Fury Lights

		#region Mulligan REGION

		private void StartGameHandler(object sender, GameStartedArgs e)
		{
			OnStartSession();
			EndGameEvent.AddListener(LeaveGameSession);

			// event order must not be changed here

			if(_skipMulligan)
			{
				_graphicEventManager.QueueGraphicEvent(BuildDefaultMulligan, null);
				_graphicEventManager.QueueGraphicEvent(AutoConfirmMulligan, null);
			}
			else
			{
				SoundManager.Instance.SetContextState(ContextState.GameMulligan);
				_graphicEventManager.QueueGraphicEvent(PrepareSceneForMulligan, null);
				_graphicEventManager.QueueGraphicEvent(DrawFirstMulliganHand, null);
			}

			// The handler unregisters itself, so a repeated game-started event cannot rerun setup
			// or add listeners again.
			_gameSession.UnregisterGameStartedHandler(StartGameHandler);

			Log("Starting game");
		}
		
		/// <summary>
		/// The tutorial start skips the mulligan. It goes straight to the play scene and fight
		/// panel, registers the touch listeners and takes its camera-zoom-on-hit rule from the
		/// tutorial data.
		/// </summary>
		private void StartTutorialHandler(object sender, GameStartedArgs e)
		{
			OnStartSession();

			_graphicEventManager.QueueGraphicEvent(InitPlayScene, null);
			_graphicEventManager.QueueGraphicEvent(AnimateFightPanel, null);
			
			InitializeInputListeners();
			
			_forceZoomCameraOnHit = Menu.Tutorial.ForceCameraZoomOnHit;

			_gameSession.UnregisterGameStartedHandler(StartTutorialHandler);
			Log("Starting tutorial");
		}

		/// <summary>
		/// Shared start sequence for the normal game and the tutorial. Slots are bound before the
		/// HUD and stats are filled, and the turn handlers are registered last, so turn events
		/// reach a fully initialized HUD.
		/// </summary>
		private void OnStartSession()
		{
			_hasGameStarted = true;

			AssignSlots();
			PrepareHudForStart();

			InitializeMusic();

			// Players informations
			InitializePlayersStats();
			InitializeMovesPoint();

			// Fury buttons
			ResetFuryButtons();
			// Energy is read from the session for each side, so a resumed state shows its real
			// slot and current values.
			SetEnergy(_owner, _gameSession.GetCharacterEnergySlots(_owner), _gameSession.GetCharacterCurrentEnergy(_owner));
			SetEnergy(_opponent, _gameSession.GetCharacterEnergySlots(_opponent), _gameSession.GetCharacterCurrentEnergy(_opponent));

			// Profiles widget
			_sessionHUD.SetProfileWidgetsClassAndFury(_gameSession.GetCharacterClass(_owner),_gameSession.GetCharacterClass(_opponent),
				_gameSession.GetAssociatedFuryCardIndex(_owner), _gameSession.GetAssociatedFuryCardIndex(_opponent));

			// wipe layer removed
			_sessionHUD.ShowLoading(false);

			_gameSession.RegisterPlayerTurnBeganHandler(PlayerTurnBeganHandler);
			_gameSession.RegisterPlayerTurnEndedHandler(PlayerTurnEndedHandler);
		}

		#endregion //Mulligan REGION

		#region Fury Events

		/// <summary>
		/// Queues the fury sequence in a fixed order: disable the button, show the overlay, play
		/// the insert, remove the overlay, then finish.
		/// </summary>
		private void FuryUnleashedHandler(object sender, FuryUnleashedArgs e)
		{
			_graphicEventManager.QueueGraphicEvent(DeactivateFuryButton, e);
			_graphicEventManager.QueueGraphicEvent(DisplayOverlay, e);
			_graphicEventManager.QueueGraphicEvent(PlayFuryInsert, e);
			_graphicEventManager.QueueGraphicEvent(RemoveOverlay, e);

			_graphicEventManager.QueueGraphicEvent(FuryAnimationEnded, e);

			// Ensure touchpad reset in every case
			TouchesEndedHandler(null, null);
		}

        /// <summary>
        /// The stat icon effect and the armor update are always queued. The gain effect is added
        /// only for a positive amount, so a change of -2 updates the value without the gain effect.
        /// </summary>
        private void ArmorUpdatedHandler(object sender, ArmorUpdatedArgs args)
        {
			var uiArmorStatFxArgs = new UIStatsFxArgs(args.EventActor, ERabbidStatFx.Armor, args.Amount);
			_graphicEventManager.QueueGraphicEvent(ShowStatIconFx, uiArmorStatFxArgs);
			_graphicEventManager.QueueGraphicEvent(SetArmor, args);

			if (args.Amount > 0)
			{
				_graphicEventManager.QueueGraphicEvent(PlayRabbidGainStatFx, uiArmorStatFxArgs);
			}
        }

        private void EnergyUnlockedHandler(object sender, EnergyUnlockedArgs e)
        {
			// The slot count and current energy come from the session when the handler runs, not
			// from the event args.
			int energySlots = _gameSession.GetCharacterEnergySlots(e.EventActor);
			var uiEnergyArgs = new UIEnergyArgs(e.EventActor, energySlots, _gameSession.GetCharacterCurrentEnergy(e.EventActor));
			_graphicEventManager.QueueGraphicEvent(IncreasePlayerEnergy, uiEnergyArgs);
        }

		private void EnergyUpdatedHandler(object sender, EnergyUpdatedArgs args)
		{
			// The current value comes from the event, while the slot count comes from the session.
			// Slot activation states are refreshed right after.
			var energyArgs = new UIEnergyArgs(args.EventActor, _gameSession.GetCharacterEnergySlots(args.EventActor), args.CurrentAmount);
			_graphicEventManager.QueueGraphicEvent(SetPlayerCurrentEnergy, energyArgs);
			_graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(args.EventActor));
		}

		#endregion //Fury Events

		#region Turn REGION

		/// <summary>
		/// Snapshots the new turn's moves and energy when the event arrives, then queues the HUD
		/// changes in display order.
		/// </summary>
		private void PlayerTurnBeganHandler(object sender, PlayerTurnBeganArgs e)
		{
			ActorType player = e.EventActor;

			_graphicEventManager.QueueGraphicEvent(SetupEndTurnButton, e);
			_graphicEventManager.QueueGraphicEvent(LaunchBeginTurnAnimation, e);

			var uiPlayerInfosEventArgs = new UIPlayerInfosEventArgs(e.EventActor)
			{
				MovesCount = _gameSession.GetCharacterRemainingMoves(player),
				CurrentEnergy = _gameSession.GetCharacterCurrentEnergy(player),
				EnergySlots = _gameSession.GetCharacterEnergySlots(player),
			};
			_graphicEventManager.QueueGraphicEvent(ResetHudOnBeganTurn, uiPlayerInfosEventArgs);

			// The fury availability check is queued only for the owner's turn.
			if (e.EventActor == _owner)
			{
				bool canActivateFury = _gameSession.IsFuryUnleashable(_owner);
				_graphicEventManager.QueueGraphicEvent(CheckIfFuryIsUnlocked, new UIFuryArgs(_owner, canActivateFury));
			}

			_graphicEventManager.QueueGraphicEvent(PlayTurnSoundEvent, e);
			
			// One slot-cards snapshot feeds both the mini-card refresh and the activation-state
			// refresh.
			UISlotCardsArgs uiSlotCardsArgs = ComputeUiSlotCardsArgs(e.EventActor);
			_graphicEventManager.QueueGraphicEvent(UpdateMiniCardSpecialSlots, uiSlotCardsArgs);
			_graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, uiSlotCardsArgs);

			_graphicEventManager.QueueGraphicEvent(EnableRabbidDragAndDrop, e);
			_graphicEventManager.QueueGraphicEvent(NotifyPlayerTurnBegan, e);
		}

		#endregion

		#region EndGame REGION

		private void PrepareHudForEndGame(GraphicEvent graphicEvent)
		{
			_sessionHUD.PrepareHudForEndGame();
			graphicEvent.OnEventDone();
		}

		#endregion // EndGame

		#region Slot Events

		private void RemoveSlotCard(GraphicEvent graphicEvent)
		{
			// In each matched case, the HUD receives the graphic event and is left to complete it.
			// Unmatched args complete here.
			if (graphicEvent.Args is CardCycledFromSlotArgs)
			{
				var args = (CardCycledFromSlotArgs) graphicEvent.Args;
				_sessionHUD.RemoveSlotCard(args.Slot, args.EventActor == _owner, graphicEvent);
			}
			else if (graphicEvent.Args is CardDiscardedFromSlotArgs)
			{
				var args = (CardDiscardedFromSlotArgs)graphicEvent.Args;
				_sessionHUD.RemoveSlotCard(args.Slot, args.EventActor == _owner, graphicEvent);
			}
			else if (graphicEvent.Args is SlotCardEventArgs)
			{
				var args = (SlotCardEventArgs)graphicEvent.Args;
				_sessionHUD.RemoveSlotCard(args.Slot, args.EventActor == _owner, graphicEvent);
			}
			else
			{
				graphicEvent.OnEventDone();
			}
		}

        private void DisplaySlotCard(GraphicEvent graphicEvent)
        {
			// Shows a card only when the args carry a logic card. The event completes either way.
			if (graphicEvent.Args is UISlotCardArgs && ((UISlotCardArgs)graphicEvent.Args).LogicCard != null)
			{
				var args = (UISlotCardArgs) graphicEvent.Args;
				_sessionHUD.DisplaySlotCard(args.LogicCard, args.Slot, args.EventActor == _owner);
			}
			graphicEvent.OnEventDone();
		}

		private void UpdateMiniCardSpecialSlots(GraphicEvent graphicEvent)
		{
			if (graphicEvent.Args is UISlotCardsArgs)
			{
				var args = (UISlotCardsArgs)graphicEvent.Args;
				bool isPlayer = args.EventActor == _owner;

				Card[] cards = args.Cards;
				// Array index i is cast to SlotType, so cards[0] goes to the slot type whose value
				// is 0. Null entries leave their slot unchanged.
				for (int i = 0; i < cards.Length; i++)
				{
					if (cards[i] != null)
						_sessionHUD.DisplaySlotCard(cards[i], (SlotType)i, isPlayer);
				}
			}

			graphicEvent.OnEventDone();
		}

		private void UpdateWeaponSlot(GraphicEvent graphicEvent)
		{
            if (graphicEvent.Args is WeaponModifiedArgs)
            {
                var args = (WeaponModifiedArgs)graphicEvent.Args;
				ActorType actor = args.EventActor;
                // The HUD gets the weapon card's info together with the new attack and range
                // values.
                _sessionHUD.UpdateWeaponInfo(actor == _owner, args.Weapon.CardInfo, args.NewAttackValue, args.NewRangeValue);
            }
			
			graphicEvent.OnEventDone();
		}

		private void UpdateSlotsActivableStates(GraphicEvent graphicEvent)
		{
			if (graphicEvent.Args is UISlotCardsArgs)
			{
				var uiArgs = (UISlotCardsArgs)graphicEvent.Args;
				// Every HUD slot on the actor's side is refreshed. A slot that holds a card gets
				// the session's activation status, and a slot without one is reset to empty.
				List<GraphicSlot> uiSlots = uiArgs.EventActor == _owner ? _sessionHUD.Slots.PlayerSlotsList : _sessionHUD.Slots.OpponentSlotsList;
               
				foreach (GraphicSlot slot in uiSlots)
				{
					Card card = uiArgs.GetCard(slot.Type);
					if (card != null)
					{
						CardActivationStatus status = _gameSession.GetCardActivationStatus(card);
						slot.SetActivityState(status);
					}
					else
					{
						slot.SetEmptyState();
					}
				}
			}

			graphicEvent.OnEventDone();
		}

		private void ActivatePlayerSlotsInteractions()
		{
			// A card-holding slot becomes interactive only when its card is Activable and it is
			// the owner's turn. Empty slots are skipped.
			bool canPlayerInteract = IsPlaying(_owner);

			List<GraphicSlot> slots = _sessionHUD.Slots.PlayerSlotsList;
			foreach(GraphicSlot slot in slots)
			{
				if (slot.HoldsCard)
				{
					CardActivationStatus status = _gameSession.GetCardActivationStatus(slot.SessionLogicCard);
					slot.ActivateInteraction(status == CardActivationStatus.Activable && canPlayerInteract);
				}
			}
		}

		private void DeactivatePlayerSlotsInteractions()
		{
			// Switches off interaction on every card-holding owner slot, whatever its status.
			List<GraphicSlot> slots = _sessionHUD.Slots.PlayerSlotsList;
			foreach(GraphicSlot slot in slots)
			{
				if (slot.HoldsCard)
				{
					slot.ActivateInteraction(false);
				}
			}
		}

		private void UpdateUsedSlot(GraphicEvent graphicEvent)
		{
			if (graphicEvent.Args is UICardArgs)
			{
				var args = (UICardArgs)graphicEvent.Args;

                // The side comes from the card's owner, not from the event actor.
                bool isPlayer = args.LogicCard.OwnerPlayer == _owner;
				_sessionHUD.UpdateUsesOnSlot(isPlayer, args.LogicCard);
			}

			graphicEvent.OnEventDone();
		}

		private void SimulateSlotTug(GraphicEvent graphicEvent)
        {
            if (graphicEvent.Args is SlotCardEventArgs)
            {
                var args = (SlotCardEventArgs)graphicEvent.Args;
				// Always targets the opponent's side (false), simulating a -80 pan. The slot
				// receives the graphic event so it can complete it after the motion.
				GraphicSlot slot = _sessionHUD.Slots.GetGraphicSlot(false, args.Slot.Type);

				if (slot != null)
					slot.SimulatePan(-80f, graphicEvent);
            }
			else
			{
				graphicEvent.OnEventDone();
			}
        }

		private void PlayCardEffectTriggeredFx(GraphicEvent graphicEvent)
        {
            SlotCardEventArgs args = graphicEvent.Args as SlotCardEventArgs;
            if (args != null)
            {
                _sessionHUD.PlayCardTriggeredFx(args.Slot.Type, args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }

		private void LaunchEquipSlotFx(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardPlayedArgs;
			if (args != null)
			{
				// The equip effect plays only when no card was crushed. It is placed at the slot
				// position offset by (0, -10, -10).
				if (args.CrushedCard == null)
				{
					_fxManager.LaunchEquipFx(_sessionHUD.Slots.GetGraphicSlot(args.EventActor == _owner, args.Slot.Type).transform.position + new Vector3(0f, -10f, -10f));
				}

				// Weapon, stance and item slots each have their own equip sound. Other slot types
				// stay silent.
				if (args.Slot.Type == SlotType.Weapon)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionWeaponEquip);
				}
				else if (args.Slot.Type == SlotType.Stance)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionStanceEquip);
				}
				else if (args.Slot.Type == SlotType.Item)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionItemEquip);
				}
			}

			graphicEvent.OnEventDone();
		}
		
		#endregion // Slot Events
		
		#endregion // Game Session Events

		#region UI Events

		/// <summary>
		/// Unzooming the whole hand first keeps a single zoomed card. Tile highlights and range
		/// tiles are cleared while a card is selected.
		/// </summary>
		private void SelectCard(GraphicCard3d card)
		{
			_sessionCards.GraphicHand.UnZoomCards();
			_sessionCards.GraphicHand.ZoomCard(card);

			_selectedCard = card;
			UnlightTiles();
			HideRangeTiles();
		}

		private void UnSelectCard(GraphicCard3d card)
		{
			/*Close the current zoomed card*/
			_sessionCards.GraphicHand.UnZoomCard(card);
			// Range tiles come back only during the owner's turn.
			if (IsPlaying(_owner))
				DisplayTilesInRange(_owner);

			InputEventsHandler.OnCardUnselected(card);
			_selectedCard = null;
		}

		/// <summary>
		/// Expects _selectedCard to be set. It shrinks the card to 0.4 scale and clears its
		/// rotation for dragging.
		/// </summary>
		private void InitSelectedCardForDrag()
		{
			_selectedCard.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			_selectedCard.transform.localRotation = Quaternion.identity;
			_selectedCard.IsDragged = true;
		}

		private void UnZoomSlotCard(GraphicSlot slot)
		{
			if (slot.IsCardZoomed == true)
			{
				slot.UnzoomCard();
				// The side is inferred from whether the slot is in the player slot list.
				bool isPlayer = _sessionHUD.Slots.PlayerSlotsList.Contains(slot);
				_sessionCards.UnzoomSlotCard(isPlayer);
			}
		}

		#endregion // UI Events

		#region States

		private void PlayEndTurnExplosion(GraphicEvent graphicEvent)
		{
			// The HUD receives the graphic event and completes it when the explosion ends.
			_sessionHUD.PlayEndTurnExplosion(graphicEvent);
		}

		private void SetupEndTurnButton(GraphicEvent graphicEvent)
		{
			// The cast relies on this callback being queued with PlayerTurnBeganArgs, as
			// PlayerTurnBeganHandler does.
			PlayerTurnBeganArgs ptbArgs = (PlayerTurnBeganArgs)graphicEvent.Args;
			ActorType player = ptbArgs.EventActor;

			bool isPlayer = player == _owner;
			_sessionHUD.SetupEndTurnButton(isPlayer);
			// _hasRanOutOfTime was set by DisplayTurnCountdown during the previous turn. It picks
			// the exploded or stopped sound and is then cleared for the new turn.
			SoundManager.Instance.PlaySound(_hasRanOutOfTime ? GameSound.GameSessionTimerExploded : GameSound.GameSessionTimerStopped);
			_hasRanOutOfTime = false;
			
			graphicEvent.OnEventDone();
		}

		private void ResetHudOnBeganTurn(GraphicEvent graphicEvent)
		{
			UIPlayerInfosEventArgs uiPlayerInfosEventArgs = (UIPlayerInfosEventArgs)graphicEvent.Args;
			ActorType actor = uiPlayerInfosEventArgs.EventActor;

			bool isOwner = actor == _owner;
			// DisplayTurnCountdown reads this value, so the timer starts showing only after the
			// first turn begins.
			_playingActor = actor;
			_sessionCards.GraphicHand.UnZoomCards();
			ForceHideCardToolTip();
			
			// energies
			SetEnergy(actor, uiPlayerInfosEventArgs.EnergySlots, uiPlayerInfosEventArgs.CurrentEnergy);

			_sessionHUD.PlayInfoAreaAnimations(isOwner);
			// Mana icon areas are active on the owner's side when the owner plays, and on the
			// opponent's side otherwise.
			_sessionHUD.ActivateManaIconAreas(isOwner, !isOwner);

			// A new turn clears any end-turn request left from the previous one.
			_endTurnRequestedByPlayer = false;
			
			graphicEvent.OnEventDone();
		}

		private void DisplayTurnCountdown()
		{
			// Before any turn has started, _playingActor is still Unknown and no timer is shown.
			if (_playingActor == ActorType.Unknown)
			{
				return;
			}

			float timeRemaining = _gameSession.ComputeTurnRemainingTime();
			if (timeRemaining > 0)
			{
				_sessionHUD.DisplayTurnTimer(timeRemaining, _gameSession.GetDisplayedDelayForTurn());
			}
			else if (_hasRanOutOfTime == false)
			{
				_hasRanOutOfTime = true; // will be played next turn
			}
		}
		
		private void UpdateCardsCounter(GraphicEvent graphicEvent)
		{
			UICardsInPileArgs cardPileArgs = graphicEvent.Args as UICardsInPileArgs;
			if (cardPileArgs != null)
			{
				switch (cardPileArgs.Pile)
				{
					case CardPileType.Hand:
						// Only the opponent's hand size is shown. Hand changes for the owner are
						// ignored here.
						if (cardPileArgs.EventActor == _opponent)
						{
							_sessionHUD.SetOpponentHandSize(cardPileArgs.Count);
						}
						break;
					case CardPileType.DrawPile:
						// Draw pile counts update either side's widget. Other pile types fall
						// through unchanged.
						_sessionHUD.SetProfileWidgetCardsCount(cardPileArgs.Count, cardPileArgs.EventActor == _owner);
						break;
				}
			}


			graphicEvent.OnEventDone();
		}

		#endregion // States
	}
}
