/*
 * Turns session gameplay events into ordered sequences of queued graphic events, and implements
 * the graphic-event callbacks that play the mulligan, movement, attack, trap and end-game visuals.
 * Gameplay handlers such as moves, teleports, game end and mulligan results only queue work on
 * _graphicEventManager. Each callback either calls OnEventDone itself or passes the event to a
 * callee that received it. During the mulligan, DrawFirstMulliganHand registers
 * CardMulliganDrawnHandler, the confirm button sends a MulliganCommand, and
 * MulliganPerformedHandler switches to CardDrawnHandler once both players are marked done.
 * End-game missions are collected in _endGameCompletedMissions while play runs and shown when the
 * game ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Localization;
using Assets.Scripts.Missions;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Shake;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.Events;
using Action = System.Action;
using Debug = UnityEngine.Debug;
using Random = System.Random;

namespace Assets.Scripts.Mono.Session
{
	public partial class UIManager : MonoBehaviour
	{
	    /// <summary>
	    /// Queues the visuals for a change in a player's move count. The stat icon only appears
	    /// when the change comes from a card or fury effect; the count update and slot refresh are
	    /// queued for every cause.
	    /// </summary>
	    private void MovesUpdatedHandler(object sender, MovesUpdatedArgs e)
	    {
	        if (e.MoveCause == GameEventCause.CardOrFuryEffect)
	        {
                UIStatsFxArgs movesFxArgs = new UIStatsFxArgs(
                    e.EventActor,
                    ERabbidStatFx.Move,
                    e.Amount);

                _graphicEventManager.QueueGraphicEvent(ShowStatIconFx, movesFxArgs);

                // The gain effect is only for positive amounts, so a loss of moves shows the icon
                // without it.
                if (e.Amount > 0)
                {
                    _graphicEventManager.QueueGraphicEvent(PlayRabbidGainStatFx, movesFxArgs);
                }
	        }

            _graphicEventManager.QueueGraphicEvent(SetPlayerMovesCount, e);

	        // Drag and drop is re-enabled only for the local player's rabbid; the opponent's is
	        // never made draggable here.
	        if (e.EventActor == _owner)
            {
                _graphicEventManager.QueueGraphicEvent(EnableRabbidDragAndDrop, e);
            }

            // ComputeUiSlotCardsArgs runs now, when the event is queued, so the slot states
            // reflect the session at queue time, not when the event plays.
            _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(e.EventActor));
	    }
        /// <summary>
        /// The move effect is queued before the departure, move and arrival events added by
        /// TreatMove, so it starts first.
        /// </summary>
        private void CharacterMoveHandler(object sender, CharacterMovedArgs eventArguments)
        {
            _graphicEventManager.QueueGraphicEvent(LaunchRabbidMoveFX, eventArguments);
            TreatMove(eventArguments);
            _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(eventArguments.EventActor));
            LogWithGraphicEvents(string.Format("Moved from {0} to {1}", eventArguments.InitialPosition.ToString(), eventArguments.Destination.ToString()), eventArguments.EventActor);
        }

        /// <summary>
        /// Builds the full teleport sequence in one go. The rabbid is deactivated between the
        /// departure notice and the jump and reactivated before the arrival notice.
        /// LaunchRabbidTeleportFX is queued on both sides of TeleportRabbid, the second time with
        /// an extra 0.2f argument. A 0.5 graphic delay closes the sequence.
        /// </summary>
        private void RabbidTeleportHandler(object sender, CharacterTeleportedArgs args)
        {
            _graphicEventManager.QueueGraphicEvent(NotifyRabbidDepartureFromTile, args);
            _graphicEventManager.QueueGraphicEvent(ActivateRabbid, new UIActivateCharacterEventArgs(args.EventActor) { RabbidActiveState = false });

            _graphicEventManager.QueueGraphicEvent(PlayTeleportOutSound, args);
            _graphicEventManager.QueueGraphicEvent(LaunchRabbidTeleportFX, args);
            _graphicEventManager.QueueGraphicEvent(TeleportRabbid, args);
            _graphicEventManager.QueueGraphicEvent(LaunchRabbidTeleportFX, args, 0.2f);
            _graphicEventManager.QueueGraphicEvent(ActivateRabbid, new UIActivateCharacterEventArgs(args.EventActor) { RabbidActiveState = true });
            _graphicEventManager.QueueGraphicEvent(NotifyRabbidArrivalOnTile, args);
            _graphicEventManager.QueueGraphicEvent(PlayTeleportInSound, args);
            _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(args.EventActor));
            _graphicEventManager.QueueGraphicDelay(0.5f);

            LogWithGraphicEvents(string.Format("Teleported from {0} to {1}", args.InitialPosition.ToString(), args.Destination.ToString()), args.EventActor);
        }

        private void RabbidRotateHandler(object sender, GameplayEventArgs eventArguments)
        {
            _graphicEventManager.QueueGraphicEvent(LaunchRabbidRotate, eventArguments);
        }

        private void StatusChangedHandler(object sender, StatusChangedArgs e)
        {
            _graphicEventManager.QueueGraphicEvent(PlayStatusOnCharacter, e);
        }

        /// <summary>
        /// When play has started, the end is shown as a queued sequence: mission popups, then HUD
        /// cleanup, then win and lose animations framed by two WaitForCharacters events with a 6f
        /// argument, and InitiateEndGame last.
        /// </summary>
        private void GameEndedHandler(object sender, GameEndedArgs e)
		{
            if (_hasGameStarted)
            {
                LogWithGraphicEvents("GameEnded - Result: " + e.GameResultInfos.Result.ToString(), e.EventActor);

                // Holds missions that MissionCompletedHandler kept back as end-game missions; with
                // none, no popup event is queued.
                if (_endGameCompletedMissions.Count > 0)
                {
                    _graphicEventManager.QueueGraphicEvent(DisplayEndGameMissionsCompleted, e);
                }

                _graphicEventManager.QueueGraphicEvent(StopPlayingActor, e);
                _graphicEventManager.QueueGraphicEvent(PrepareHudForEndGame, e);
                _graphicEventManager.QueueGraphicEvent(ForceCloseWoundPile, e);
                _graphicEventManager.QueueGraphicEvent(RemoveVisualStatusFromCharacters, e);
                _graphicEventManager.QueueGraphicEvent(WaitForHudAnimations, e);
                _graphicEventManager.QueueGraphicEvent(WaitForCharacters, e, 6f);
                _graphicEventManager.QueueGraphicEvent(PlayEndGameAnimations, e);
                _graphicEventManager.QueueGraphicEvent(WaitForCharacters, e, 6f);
                _graphicEventManager.QueueGraphicEvent(InitiateEndGame, e);

                // Runs right away, not through the queue, so the Android back key is disabled
                // while the end sequence is still playing.
                MsdkHandler.Instance.PopAllAndroidBackKeyListnersAndDisable();
		    }
            else
            {
                // Before the game has started there is nothing to animate, so InitiateEndGame is
                // called at once with a fresh GraphicEvent wrapping the arguments, bypassing the
                // queue.
                InitiateEndGame(new Assets.Scripts.GraphicEvents.GraphicEvent { Args = e });
            }
		}

        /// <summary>
        /// Asks the session for the player's connection state and only runs the disconnection path
        /// when that player is not connected.
        /// </summary>
        private void CheckPlayerDisconnection(ActorType player)
        {
            if (!_gameSession.IsConnected(player))
            {
                HandlePlayerDisconnection(player);
            }
        }

		private void PlayerDisconnectedHandler(object sender, PlayerNetworkActivityChangedArgs e)
		{
		    HandlePlayerDisconnection(e.Player);
            Log("Disconnected!", e.Player);
		}
        /// <summary>
        /// Marks the player as disconnected in its UI info. The popup is only requested while the
        /// game has not ended; its second argument is true when the disconnected player is the
        /// local one.
        /// </summary>
        private void HandlePlayerDisconnection(ActorType player)
        {
            UIPlayerInfo playerInfo = GetPlayerInfo(player);
            playerInfo.IsConnected = false;

            if (! _hasGameEnded)
            {
                _sessionHUD.PlayerDisconnectionPopupInst.RequestDisplay(string.Empty, player == _owner);
            }
        }

		/// <summary>
		/// Unlike the disconnection path, this notifies the popup whether or not the game has
		/// ended.
		/// </summary>
		private void PlayerReconnectedHandler(object sender, PlayerNetworkActivityChangedArgs e)
		{
            UIPlayerInfo playerInfo = GetPlayerInfo(e.Player);
            playerInfo.IsConnected = true;

            _sessionHUD.PlayerDisconnectionPopupInst.OnReconnection(e.Player == _owner);
		    Log("Reconnected!", e.Player);
		}

        /// <summary>
        /// After the game has ended a logout is ignored; otherwise the error popup's dismiss leaves
        /// the session.
        /// </summary>
        private void OnLogoutDetected(object sender, NodeProfileEventArgs nodeProfileEventArgs)
        {
            if (_hasGameEnded)
            {
                return;
            }

			ShowBackToHomePopup(Strings.Get(StringID.SESSION_POPUP_LOGOUTDETECTED));
			Log("Logout detected!", _owner);
		}

		/// <summary>
		/// Opens an error popup whose OK button calls LeaveGameSession.
		/// </summary>
		private void ShowBackToHomePopup(string content)
		{
			GenericPopup pop = GenericPopup.OpenPopupError(content);
			pop.SetDismissAction(LeaveGameSession, Strings.Get(StringID.GENERAL_BTN_OK));
		}

        /// <summary>
        /// Hand cards are locked while the social UI is open and unlocked when it closes. Mulligan
        /// cards are only toggled while the local player still has a mulligan pending.
        /// </summary>
        private void SocialUiOpenCloseAnimationEndedHandler()
        {
            _sessionCards.EnableHandCardsInteractions(!_socialUi.IsOpened);

            if (!OwnerInfo.HasPerformedMulligan)
            {
                _sessionCards.EnableMulliganCardsInteractions(!_socialUi.IsOpened);
                _sessionCards.SetMulliganInteractable(!_socialUi.IsOpened);
            }
        }

        private void MissionCompletedHandler(object sender, MissionCompletedArgs e)
        {
            // Falls back to a newly built MissionManager when Menu has none.
            var missionsManager = Menu.MissionManager ?? new MissionManager();

            Mission mission = missionsManager.GetMissionByTaskId(e.MissionId);

            // Ordinary missions get their popup right away; end-game missions wait in
            // _endGameCompletedMissions until GameEndedHandler queues their display.
            if (!mission.IsEndGameMission)
            {
                DisplayMissionCompletePopup(mission);
            }
            else
            {
                _endGameCompletedMissions.Add(mission);
            }
        }

        /// <summary>
        /// Called when a graphic sequence begins. It clears tile highlights, blocks slot
        /// interactions and stops the idle timer, so the player can't act while visuals play.
        /// </summary>
        private void OnGraphicEventSequenceStarted()
        {
            UnlightTiles();
            HideRangeTiles();

            DeactivatePlayerSlotsInteractions();

            StopLastActionTimer();
        }

        /// <summary>
        /// Restores interactions after the last queued event. Range tiles, the end-turn glow and a
        /// fresh last-action time from Time.time are only set when the local player is the one
        /// playing.
        /// </summary>
        private void OnLastGraphicEventEnded()
        {
            DisplayGroundTiles();

            ActivatePlayerSlotsInteractions();

            if (IsPlaying(_owner))
            {
                DisplayTilesInRange(_owner);
                ShowEndTurnGlow();
                SetLastActionTime(Time.time);
            }
        }

        /// <summary>
        /// Copies the local hand, builds the mulligan cards, and queues a trail and card display
        /// for each card index.
        /// </summary>
        private void DrawFirstMulliganHand(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            List<Card> hand = _gameSession.GetHand(_owner).ToList();

            _sessionCards.InitializeMulliganCards(hand);

            // The index is passed to DrawForMulliganPhase, where only index 4 waits for its
            // animation. With a five-card hand (indices 0 to 4) only the last card holds the
            // queue. With fewer than five cards no card waits.
            for (int i = 0; i < hand.Count; i++)
                DrawForMulliganPhase(i);

            _graphicEventManager.QueueGraphicEvent(DisplayMulliganTexts, null);
            _graphicEventManager.QueueGraphicEvent(ActivateMulliganCoverflow, null);

            // Later card draws go to CardMulliganDrawnHandler until MulliganPerformedHandler swaps
            // it for CardDrawnHandler.
            _gameSession.RegisterCardDrawnHandler(CardMulliganDrawnHandler);

            graphicEvent.OnEventDone();
        }

        private void BuildDefaultMulligan(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            List<Card> hand = _gameSession.GetHand(_owner).ToList();

            _sessionCards.BuildDefaultMulligan(hand);

            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Uses the same path as a button press, which sends the mulligan with whatever cards are
        /// selected, then ends the event.
        /// </summary>
        private void AutoConfirmMulligan(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            MulliganConfirmButtonHandler();
            graphicEvent.OnEventDone();
        }

        private void ActivateMulliganCoverflow(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            _sessionCards.ActivateMulliganCoverflow();

            graphicEvent.OnEventDone();
        }
        private void DisplayMulliganTexts(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            _sessionHUD.Texts.MulliganInfos.gameObject.SetActive(true);
            _sessionHUD.Buttons.MulliganConfirmButton.gameObject.SetActive(true);

            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// The cast truncates toward zero. A remaining time of 14.9 shows 14, while 15.0 stays
        /// hidden because the check is strictly below 15. This method only shows the text and never
        /// hides it.
        /// </summary>
        private void DisplayMulliganCountdown()
        {
            int remainingTime = (int)_gameSession.ComputeMulliganRemainingTime();

            if (!OwnerInfo.HasPerformedMulligan && remainingTime < 15)
            {
                _sessionHUD.Texts.MulliganCountdown.gameObject.SetActive(true);
                _sessionHUD.Texts.MulliganCountdown.text = Strings.GetFormat(StringID.INGAME_MULLIGAN_DESC_REMAINING_TIME, remainingTime.ToString());
            }
        }
        
        /// <summary>
        /// Queues the replacement of one rerolled card. PrepareRerolledMulliganCard hides and
        /// reinitializes a selected card, and DisplayMulliganCard then reactivates it, without
        /// waiting for its appear animation.
        /// </summary>
        private void DrawForMulliganReroll(CardDrawnArgs cardDrawnArgs)
        {
            _graphicEventManager.QueueGraphicEvent(PrepareRerolledMulliganCard, cardDrawnArgs);
            _graphicEventManager.QueueGraphicEvent(DisplayRerollTrail, cardDrawnArgs);
            _graphicEventManager.QueueGraphicEvent(DisplayMulliganTrail, null);
            _graphicEventManager.QueueGraphicEvent(DisplayMulliganCard, new UIMulliganArgs(_owner, false));
        }
        /// <summary>
        /// cardId is the card's position in the hand, not a card identifier; the value 4 decides
        /// whether the display waits for the animation end.
        /// </summary>
        private void DrawForMulliganPhase(int cardId)
        {
            _graphicEventManager.QueueGraphicEvent(DisplayMulliganTrail, null);
            _graphicEventManager.QueueGraphicEvent(DisplayMulliganCard, new UIMulliganArgs(_owner, cardId == 4));
        }

        private void DisplayMulliganCard(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            List<GraphicCard3d> mulliganCards = _sessionCards.GraphicMulligan.GraphicCards;

            // Picks the first card still inactive, which is the next undealt card or the one
            // PrepareRerolledMulliganCard just deactivated. If every card is active, nothing is
            // shown.
            GraphicCard3d mulliganCard = mulliganCards.FirstOrDefault(mulliganCard2 => !mulliganCard2.gameObject.activeSelf);
            if (mulliganCard != null)
            {
                mulliganCard.gameObject.SetActive(true);
                mulliganCard.LaunchMulliganAppears(graphicEvent);
            }

            UIMulliganArgs mulliganArgs = graphicEvent.Args as UIMulliganArgs;
            // When the args ask to wait, this method does not end the event; it was handed to
            // LaunchMulliganAppears above. Missing or non-mulligan args end it at once.
            if (mulliganArgs == null || !mulliganArgs.WaitForAnimEnd)
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Collects the session ids of every card selected for reroll; an empty list is still sent
        /// when nothing is selected.
        /// </summary>
        private void MulliganConfirmButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.MulliganConfirm);

            List<int> rerolledCardsId = _sessionCards.GraphicMulligan.GraphicCards
                .Where(card => card.isSelectedForMulligan)
                .Select(card => card.LogicCard.SessionId).ToList();

            // The button and card interactions are removed before sending, so the UI offers no
            // second confirmation. HasPerformedMulligan is not set here; MulliganPerformedHandler
            // sets it.
            _sessionHUD.HideMulliganButton();
            _sessionCards.RemoveMulliganInteractions();

            _graphicEventManager.QueueGraphicEvent(_sessionCards.RearrangeMulliganCards, null, 1f);

            var mulliganCommand = new MulliganCommand
            {
                Receiver = ActorType.Server,
                Sender = _owner,
                TargetPlayerType = PlayerType.Player,
                RerolledCardsId = rerolledCardsId,
            };

            NetworkGatewayManager.Default.Send(mulliganCommand);
        }
        /// <summary>
        /// Runs for each player's mulligan. The play-scene transition happens on whichever of the
        /// two results arrives second, because it requires both flags. If only the opponent is
        /// done, nothing beyond the flag and the log happens.
        /// </summary>
        private void MulliganPerformedHandler(object sender, MulliganPerformedArgs e)
        {
            GetPlayerInfo(e.EventActor).HasPerformedMulligan = true;
            if (e.EventActor == _owner)
            {
                _sessionHUD.HideMulliganButton();
                _sessionHUD.HideMulliganTexts();

                // The 2-second pause after the local mulligan is skipped when _skipMulligan is
                // set.
                if (!_skipMulligan)
                {
                    _graphicEventManager.QueueGraphicDelay(2f);
                }
            }
            if (OwnerInfo.HasPerformedMulligan)
            {
                if (OpponentInfo.HasPerformedMulligan)
                {
                    // Swaps the draw handler so draws after the mulligan are treated as normal
                    // draws, then wires input and queues the play scene start.
                    _gameSession.UnregisterCardDrawnHandler(CardMulliganDrawnHandler);
                    _gameSession.RegisterCardDrawnHandler(CardDrawnHandler);

                    InitializeInputListeners();

                    _graphicEventManager.QueueGraphicEvent(InitPlayScene, e);
                    _graphicEventManager.QueueGraphicEvent(AnimateFightPanel, null);
                    _graphicEventManager.QueueGraphicEvent(PlayRabbidsGameReadyEvent, null);
                }
                else
                {
                    _sessionHUD.ShowMulliganWaitingForOpponentText(true);
                }
            }

            Log("Mulligan performed", e.EventActor);
        }

        private void PrepareSceneForMulligan(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            // Raises the main camera depth before the HUD sets up the mulligan scene.
            _sessionCards.MainCamera.depth = 3;

            _sessionHUD.InitMulliganScene();

            graphicEvent.OnEventDone();
        }

        private void PrepareRerolledMulliganCard(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            // Takes the first card still marked for reroll. Hiding it and toggling its selection
            // off means the next draw finds the next selected card. For example, with cards A and
            // C selected, the first draw replaces A, and the second finds C. If none is selected,
            // Find gives null.
            GraphicCard3d mulliganCard = _sessionCards.GraphicMulligan.GraphicCards.Find(card => card.isSelectedForMulligan);

            mulliganCard.gameObject.SetActive(false);
            mulliganCard.ToggleMulliganSelection();

            CardDrawnArgs cardDrawnArgs = graphicEvent.Args as CardDrawnArgs;
            if (cardDrawnArgs != null)
            {
                // The card is only re-skinned when the args carry the drawn card; it is hidden and
                // deselected either way.
                mulliganCard.Initialize(cardDrawnArgs.Card);
            }

            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Chooses the zoom framing. Backstab takes priority over hand-to-hand, and anything else
        /// uses the distance framing. The chosen dictionary must hold "position" and "rotation"
        /// keys.
        /// </summary>
        private void PlayCameraZoom(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            UIHitArgs hitArgs = graphicEvent.Args as UIHitArgs;
            if (hitArgs != null)
            {
                Dictionary<string, Vector3> zoomCoordinates;
                if(hitArgs.Flags.Has(AttackFlags.Backstab))
                {
                    zoomCoordinates = GetBackStabCameraPosition(hitArgs.EventActor);
                }
                else if (hitArgs.Flags.Has(AttackFlags.HandToHand))
                {
                    zoomCoordinates = GetContactCameraPosition();
                }
                else
                {
                    zoomCoordinates = GetDistanceCameraPosition(hitArgs.EventActor, hitArgs.DistanceBetweenCharacters);
                }

                _sessionArena.Zoom(zoomCoordinates["position"], zoomCoordinates["rotation"], graphicEvent);

                // Horizontal offset between the zoom target and the current camera. For example, a
                // target at x = 2 with the camera at x = -1 gives 3, which ComputeZoomFxDecal
                // turns into the HUD effect offset.
                float decal = zoomCoordinates["position"].x - _sessionArena.MainCamera.transform.position.x;

                _sessionHUD.PlayZoomFightFx(ComputeZoomFxDecal(decal));
            }
            else
            {
                // Args that are not hit args end the event at once, so no zoom is played.
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Unzooms only when the camera is zoomed, and ends the event at once without waiting for
        /// the unzoom.
        /// </summary>
        private void UnzoomCamera(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            if (_sessionArena.IsCameraZoomed)
            {
                _sessionArena.Unzoom();
            }

            graphicEvent.OnEventDone();
        }

        private void MakeCameraShake(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            RandomShake shake = _sessionArena.MainCamera.GetComponent<RandomShake>();

            // Without a RandomShake component on the camera, the event is ended here so it still
            // completes.
            if (shake != null)
                shake.PlayShake(graphicEvent);
            else
                graphicEvent.OnEventDone();
        }

        private void NotifyAttackStarted(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            AnimationEventsHandler.OnAttackSequenceAnimationStarted();
            graphicEvent.OnEventDone();
        }

        private void NotifyAttackEnded(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            AnimationEventsHandler.OnAttackSequenceAnimationEnded();
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Plays the attack animation on the rabbid of the player opposite Args.EventActor, and
        /// passes the event to it. Non-hit args leave the damage type as None and the damage as
        /// low.
        /// </summary>
        private void PlayAttackStartAnimation(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            ActorType attackingPlayerType = graphicEvent.Args.EventActor;
            RabbidCharacter targetRabbid = GetRabbid(GameTools.GetOtherPlayer(attackingPlayerType));

            VisualDamageType damageType = VisualDamageType.None;
            bool isHighDamage = false;

            UIHitArgs hitArgs = graphicEvent.Args as UIHitArgs;
            if (hitArgs != null)
            {
                // When no specific animation can be generated, Punch is used instead and a warning
                // logs the requested type.
                if (hitArgs.CanGenerateSpecificAttackAnim)
                {
                    damageType = hitArgs.DamageType;
                }
                else
                {
                    damageType = VisualDamageType.Punch;
                    Debug.LogWarningFormat("PlayAttackStartAnimation - {0} attempted to attack with damage type {1}",
                        GameTools.GetOtherPlayer(attackingPlayerType), hitArgs.DamageType);
                }

                isHighDamage = hitArgs.HighDamages;
            }

            // The sound switch is set on the same rabbid's GameObject before the animation starts,
            // so its sounds use the chosen weapon type.
            SoundManager.Instance.SetSwitch("WeaponType", damageType.ToString(), targetRabbid.gameObject);
            targetRabbid.PlayAttackAnimation(graphicEvent, damageType, isHighDamage);
        }

        /// <summary>
        /// Spawns the hit effect on Args.EventActor's rabbid, offset by _hitFxDecalY and
        /// _hitFxDecalZ. It is turned 0 or 180 degrees around Y by the facing of the other player's
        /// rabbid. The event ends at once without waiting for the effect.
        /// </summary>
        private void LaunchHitFx(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            UIHitArgs hitArgs = graphicEvent.Args as UIHitArgs;
            if (hitArgs != null)
            {
                RabbidCharacter targetRabbid = GetRabbid(hitArgs.EventActor);

                Vector3 hitFxPosition = targetRabbid.transform.position + new Vector3(0f, _hitFxDecalY, _hitFxDecalZ);

                RabbidCharacter sourceRabbid = GetRabbid(GameTools.GetOtherPlayer(graphicEvent.Args.EventActor));

                var fxHit = AssetLoadingUtilities.LoadHitFxPrefab(hitArgs.DamageType, hitArgs.HighDamages);

                if (fxHit != null)
                {
                    var fx = (AutonomousFx)Instantiate(fxHit, hitFxPosition, Quaternion.Euler(0, sourceRabbid.ToRight ? 0 : 180, 0));

                    fx.PlayFx();
                }
                else
                {
                    // An unknown damage type logs an error but still sets the sound switch and
                    // ends the event.
                    Debug.LogErrorFormat("LaunchHitFx - {0} not handled!", hitArgs.DamageType.ToString());
                }

                SoundManager.Instance.SetSwitch("WeaponType", hitArgs.DamageType.ToString(), targetRabbid.gameObject);
            }

            graphicEvent.OnEventDone();
        }

        private void LaunchHitSfx(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            CharacterDamagedArgs damagedArgs = graphicEvent.Args as CharacterDamagedArgs;
            // Only life-loss damage plays the injury sound; other damage types end silently.
            if (damagedArgs != null && damagedArgs.DamageType == DamageType.LifeLoss)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsInjuryEffect);
            }

            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// The hurt sound and hit animation go to Args.EventActor's rabbid, and the attack-end
        /// sound to the other player's rabbid. The hit count RTPC is set from Damages before either
        /// sound plays.
        /// </summary>
        private void PlayHitAnimation(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            UIDamageArgs damageArgs = graphicEvent.Args as UIDamageArgs;
            if (damageArgs != null)
            {
                ActorType attackingRabbidPlayer = damageArgs.EventActor;
                ActorType targetPlayerType = GameTools.GetOtherPlayer(attackingRabbidPlayer);
                RabbidCharacter attackingRabbid = GetRabbid(targetPlayerType);
                RabbidCharacter targetRabbid = GetRabbid(attackingRabbidPlayer);

                SoundManager.Instance.SetRtpc(GlobalConstants.NumberHitRtpc, (uint)damageArgs.Damages);

                SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsAttackEnd, attackingRabbid.gameObject);
                SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsHurt, targetRabbid.gameObject);

                // A blocked hit never uses the high-damage animation. At zero or negative
                // remaining health the lose animation replaces the hit animation.
                bool isHighDamageAnim = !damageArgs.HasBlocked && damageArgs.HighDamages;
                bool isBackstabAnim = damageArgs.Flags.Has(AttackFlags.Back);
                if (damageArgs.RemainingHealth > 0)
                {
                    targetRabbid.PlayHitAnimation(damageArgs.HasBlocked, isBackstabAnim, isHighDamageAnim);
                }
                else
                {
                    targetRabbid.PlayHitLoseAnimation(false);
                }
            }

            graphicEvent.OnEventDone();
        }

        private void PlayEndGameAnimations(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            GameEndedArgs gameEndedArgs = graphicEvent.Args as GameEndedArgs;
            if (gameEndedArgs != null)
            {
                // Only a Win result makes the local player the winner; any other result treats the
                // opponent as the winner.
                ActorType winner = gameEndedArgs.GameResultInfos.Result == GameResult.Win ? _owner : _opponent;

                RabbidCharacter winningRabbid = GetRabbid(winner);
                // The event is passed to the win animation; the loser's animation is only played
                // when that rabbid is not grounded.
                winningRabbid.PlayWinAnimation(graphicEvent);

                ActorType looser = winner != _owner ? _owner : _opponent;
                RabbidCharacter loosingRabbid = GetRabbid(looser);
                if (!loosingRabbid.IsGrounded)
                {
                    loosingRabbid.PlaySuicideAnimation();
                }
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Departure, movement and arrival, shared by plain moves and pushbacks so both keep tile
        /// notifications in the same order.
        /// </summary>
        private void TreatMove(CharacterMovedArgs args)
        {
            _graphicEventManager.QueueGraphicEvent(NotifyRabbidDepartureFromTile, args);
            _graphicEventManager.QueueGraphicEvent(LaunchRabbidMove, args);
            _graphicEventManager.QueueGraphicEvent(NotifyRabbidArrivalOnTile, args);
        }

        /// <summary>
        /// The pushback sound is queued before the move so it leads the movement, and the slot
        /// states are refreshed after it.
        /// </summary>
        private void TreatPushBack(CharacterPushbackedArgs e)
        {
            _graphicEventManager.QueueGraphicEvent(PlayPushBackSfx, e);
            TreatMove(e);
            _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(e.EventActor));
        }

        /// <summary>
        /// Ends a zoomed attack in order: unzoom the camera, hide the attacked zone, then bring the
        /// HUD back.
        /// </summary>
        private void TreatAttackHighEndAnims(GameplayEventArgs eventArgs)
        {
            _graphicEventManager.QueueGraphicEvent(UnzoomCamera, eventArgs);
            _graphicEventManager.QueueGraphicEvent(UndiplayAttackedPlayerZone, eventArgs);
            _graphicEventManager.QueueGraphicEvent(RedisplayHUD, eventArgs);
        }

        /// <summary>
        /// Zooms on the trap's reference card and passes it the event; other args end the event at
        /// once.
        /// </summary>
        private void DisplayTrapCard(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            TrapDisappearedArgs trapDisappearedArgs = graphicEvent.Args as TrapDisappearedArgs;
            if (trapDisappearedArgs != null)
            {
                _sessionCards.LaunchTrapCardSmoothZoom(trapDisappearedArgs.ReferenceCard, graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// The event is passed to the reveal, so this method never ends it.
        /// </summary>
        private void RevealTrapCard(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            _sessionCards.LaunchTrapCardReveal(graphicEvent);
        }

        /// <summary>
        /// Only trap args start the played animation, which receives the event; anything else ends
        /// it at once.
        /// </summary>
        private void LaunchTrapCardDisappear(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            TrapDisappearedArgs trapDisappearedArgs = graphicEvent.Args as TrapDisappearedArgs;
            if (trapDisappearedArgs != null)
            {
                _sessionCards.PlayTrapCardPlayed(graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }
        private void ResetTrapCard(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            _sessionCards.ResetTrapCard();
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// The HUD effect receives the card type and whether the trap belonged to the local player;
        /// the event ends at once either way.
        /// </summary>
        private void PlaySlotTrapTriggeredFx(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            TrapDisappearedArgs trapDisappearedArgs = graphicEvent.Args as TrapDisappearedArgs;
            if (trapDisappearedArgs != null)
            {
                _sessionHUD.PlayTrapTriggeredFx(trapDisappearedArgs.ReferenceCard.CardType,
                    trapDisappearedArgs.EventActor == _owner);
            }
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Shows the empty-deck tip with a 3 duration and ends the event at once.
        /// </summary>
        private void DisplayTipOnEmptyDeck(Assets.Scripts.GraphicEvents.GraphicEvent graphicEvent)
        {
            _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.CONTEXTUAL_RULE_GAME_EMPTY_DECK), 3f);
            graphicEvent.OnEventDone();
        }
    }
}
