/*
 * Turns touch gestures and HUD button presses during a game session into local feedback (card
 * zoom, tooltips, slot pulses, tile highlights, a move ghost) and into commands sent to the server
 * to play cards, pay ability costs, launch fury or move. Moved and ended touch events drive the
 * main path: hovering or dragging a hand card and dragging the character ghost while the touch
 * moves, then playing or releasing the card, refreshing tile selection and committing a move when
 * it ends. Press handlers set shared flags (_isMovingRabbid, _isPanningSlot, _hasCurrentClick,
 * _hasCurrentClickOutsideWoundPile) and the _selectedCard field, and the ended handlers read and
 * clear them, so their order matters. The file also holds graphic-event handlers that hide cards,
 * refresh costs, toggle overlays or play trails. Each of these either completes its event itself
 * or passes it on to the FX manager. Camera helpers return position and rotation pairs keyed
 * "position" and "rotation".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.Localization;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Hit;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Session
{
    public partial class UIManager : MonoBehaviour
    {
        #region Input events

        /// <summary>
        /// Runs on every touch move. HandleHandCardZoom returns at once while _isMovingRabbid is
        /// set, and HandleRabbidDrag returns at once while it is not, so at most one of card
        /// handling or character dragging does work on a given move.
        /// </summary>
        private void TouchesMovedHandler(object sender, TouchEventArgs e)
        {
            HandleHandCardZoom();
            HandleRabbidDrag(e);
        }

        /// <summary>
        /// The order matters. The card is released first, which may send PlayCardCommand. Tile
        /// selection is refreshed next, and HandleRabbidDrop then commits a move to whichever tile
        /// is still selected. A touch that ends on no target can clear the tile selection before
        /// the drop reads it.
        /// </summary>
        private void TouchesEndedHandler(object sender, TouchEventArgs e)
        {
            HandleSelectedCardReleased();
            HandleGroundTilesUnselection(e);
            HandleRabbidDrop();
        }

        /// <summary>
        /// Marks a click as starting outside the wound pile when the first touch hit nothing or hit
        /// a transform outside the pile. TouchesEndedInWoundPileHandler uses this flag to decide
        /// whether the pile should close.
        /// </summary>
        private void TouchesBeganInWoundPileHandler(object sender, TouchEventArgs e)
        {
            var hitTarget = e.Touches[0].Hit;
            if (hitTarget == null || hitTarget.Transform == null || !_sessionCards.IsChildOfWoundPile(hitTarget.Transform))
            {
                _hasCurrentClickOutsideWoundPile = true;
            }
        }

        private void TouchesEndedInWoundPileHandler(object sender, TouchEventArgs e)
        {
            // A press that began inside the pile is ignored at release, so dragging from inside to
            // outside does not close it.
            if (!_hasCurrentClickOutsideWoundPile)
            {
                return;
            }

            var hitTarget = e.Touches[0].Hit;
            if (hitTarget == null || hitTarget.Transform == null || !_sessionCards.IsChildOfWoundPile(hitTarget.Transform))
            {
                // Closes the pile only when both press and release were outside it and it is
                // currently open. ToggleWoundPile would otherwise open a closed pile.
                if (_sessionCards.GraphicWound.IsOpened)
                {
                    ToggleWoundPile();
                }
            }

            // Cleared at every release that reaches here, so each outside click is judged only
            // once.
            _hasCurrentClickOutsideWoundPile = false;
        }

        /// <summary>
        /// The flag is consumed by HandleGroundTilesUnselection at the next touch end, which then
        /// keeps the tile selection instead of clearing it.
        /// </summary>
        private void SlotTappedHandler(GraphicSlot slot)
        {
            _hasCurrentClick = true;
        }

        /// <summary>
        /// On slot press, a known card is zoomed and starts the delayed tooltip timer, and an
        /// unknown card shows the trap rule text. Nothing happens while a played card is awaiting
        /// the server or when the slot is empty.
        /// </summary>
        private void SlotDownHandler(GraphicSlot slot)
        {
            if (_waitingForCardPlayed)
            {
                return;
            }

            var slotCard = slot.SessionLogicCard;
            if (slotCard == null)
            {
                return;
            }

            if (!slotCard.IsUnknown)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionEquipmentHighlight);
                // Whether the slot belongs to the player's row chooses which shared zoom card
                // GetZoomedSlotCard returns.
                var isPlayerSlot = _sessionHUD.Slots.PlayerSlotsList.Contains(slot);
                var zoomedSlotCard = _sessionCards.GetZoomedSlotCard(isPlayerSlot);
                slot.ZoomCard(zoomedSlotCard);

                // The same coroutine field is used by hand cards, so CardEnteredHandler can stop
                // this timer when the touch moves onto a hand card.
                _currentCardLongPressCoroutine = CoCardLongPress(zoomedSlotCard);
                StartCoroutine(_currentCardLongPressCoroutine);
            }
            else
            {
                _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.CONTEXTUAL_RULE_GAME_TRAP));
            }
        }

        /// <summary>
        /// Undoes the zoom only if the press actually zoomed a card. _isPanningSlot is cleared on
        /// every release so that hand-card handling on touch moves resumes.
        /// </summary>
        private void SlotUpHandler(GraphicSlot slot)
        {
            if (slot.IsCardZoomed)
            {
                UnZoomSlotCard(slot);
                ForceHideCardToolTip();
            }

            _isPanningSlot = false;
        }

        /// <summary>
        /// A pan replaces the zoom preview. _isPanningSlot blocks HandleHandCardZoom for the rest
        /// of this gesture, so panning over the hand does not pick up cards.
        /// </summary>
        private void SlotPanBeganHandler(GraphicSlot slot)
        {
            UnZoomSlotCard(slot);
            ForceHideCardToolTip();
            _isPanningSlot = true;
        }

        /// <summary>
        /// A pan on an activable slot card asks the server to pay its ability cost. No local state
        /// changes here, so any visual result depends on the server's response.
        /// </summary>
        private void SlotPannedHandler(GraphicSlot slot)
        {
            var card = slot.SessionLogicCard;
            if (IsPlaying(_owner) && card != null && _gameSession.IsCardCurrentlyActivable(card))
            {
                var command = new PayAbilityCostCommand
                {
                    TargetPlayerType = PlayerType.Player,
                    Sender = card.OwnerPlayer,
                    Receiver = ActorType.Server,
                    CardId = card.SessionId
                };
                NetworkGatewayManager.Default.Send(command);
            }
        }

        /// <summary>
        /// Explains why a pan on a slot was refused. This is done only for the owner's cards during
        /// the owner's turn.
        /// </summary>
        private void SlotInvalidPannedHandler(GraphicSlot slot)
        {
            var card = slot.SessionLogicCard;
            if (card == null)
            {
                return;
            }

            // Validate that this card is from player
            if (!IsPlaying(_owner) || card.OwnerPlayer != _owner)
            {
                return;
            }

            var activationStatus = _gameSession.GetCardActivationStatus(card);
            // Statuses other than the two listed leave this empty, and the check below then shows
            // nothing.
            var contextualRule = string.Empty;
            switch (activationStatus)
            {
                case CardActivationStatus.AlreadyUsedThisTurn:
                    contextualRule = Strings.Get(StringID.CONTEXTUAL_RULE_GAME_PLAY_EQUIPMENT_ONCE);
                    break;
                case CardActivationStatus.Frozen:
                    contextualRule = Strings.Get(StringID.TOOLTIP_CARD_FROZEN);
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(contextualRule))
            {
                _sessionHUD.ShowContextualRuleText(contextualRule);
            }
        }

        /// <summary>
        /// While the settings panel is open the selected card moves to Layer.SlotZoom.
        /// CloseSettingsButtonHandler puts it back on Layer.SlotZoomFront.
        /// </summary>
        private void SettingsButtonHandler()
        {
            if (_selectedCard != null)
            {
                _selectedCard.ChangeLayer(Layer.SlotZoom);
            }
        }

        private void CloseSettingsButtonHandler()
        {
            if (_selectedCard != null)
            {
                _selectedCard.ChangeLayer(Layer.SlotZoomFront);
            }
        }

        private void WoundPileButtonHandler()
        {
            ToggleWoundPile();
        }

        /// <summary>
        /// Called while the touch hovers a hand card. When the card differs from the current
        /// selection, the previous card's slot feedback is undone and listeners are told it was
        /// unselected. The new card is then selected and its tooltip timer restarts. If the card is
        /// playable this turn, its matching slot is highlighted. Re-entering the same card only
        /// forwards the entered event while it is being dragged.
        /// </summary>
        private void CardEnteredHandler(GraphicCard3d card)
        {
            if (_selectedCard != card)
            {
                if (_selectedCard != null)
                {
                    CardReleasedHandler(_selectedCard);
                    InputEventsHandler.OnCardUnselected(_selectedCard);
                }

                SelectCard(card);
                SoundManager.Instance.PlaySound(GameSound.GameSessionCardSelectedFromHand);
            
                // Stopping the previous timer means the tooltip delay is measured from the moment
                // the touch reached this card.
                if (_currentCardLongPressCoroutine != null)
                {
                    StopCoroutine(_currentCardLongPressCoroutine);
                }

                _currentCardLongPressCoroutine = CoCardLongPress(card);
                StartCoroutine(_currentCardLongPressCoroutine);

                InputEventsHandler.OnCardEntered(card);

                // Colorless cards have no matching player slot, so they get no slot feedback.
                // CardReleasedHandler applies the same check.
                if (IsPlaying(_owner) && card.CardInfo.Type != CardType.Colorless)
                {
                    var isPlayableCard = _gameSession.GetPlayableCards(_owner).Contains(card.LogicCard);
                    if (isPlayableCard)
                    {
                        var slot = _sessionHUD.Slots.GetGraphicSlot(true, card.CardInfo.Type);
                        _sessionHUD.MakeHudElementPulseLooping(slot.gameObject, 1.1f, 0.2f);
                        // When the slot is already occupied, its crush effect is turned on and its
                        // interaction is disabled while the card hovers. CardReleasedHandler
                        // reverses both.
                        if (slot.HoldsCard)
                        {
                            slot.ActivateCrushFx(true);
                            slot.ActivateInteraction(false);
                        }
                    }
                }
            }
            else if (card.IsDragged)
            {
                InputEventsHandler.OnCardEntered(card);
            }
        }

        /// <summary>
        /// Undoes the slot feedback set up in CardEnteredHandler. Interaction is re-enabled only
        /// when the card already in the slot is activable and it is the owner's turn, so a slot
        /// that was not usable before stays disabled.
        /// </summary>
        private void CardReleasedHandler(GraphicCard3d card)
        {
            if (card.CardInfo.Type != CardType.Colorless)
            {
                var slot = _sessionHUD.Slots.GetGraphicSlot(true, card.CardInfo.Type);
                _sessionHUD.StopHudElementPulseLoop(slot.gameObject);
                if (slot.HoldsCard)
                {
                    slot.ActivateCrushFx(false);
                    var cardActivationStatus = _gameSession.GetCardActivationStatus(slot.SessionLogicCard);
                    if (cardActivationStatus == CardActivationStatus.Activable && IsPlaying(_owner))
                    {
                        slot.ActivateInteraction(true);
                    }
                }
            }
        }

        /// <summary>
        /// The card's world position is projected through the main camera to get a screen point for
        /// anchoring the tooltip.
        /// </summary>
        private void CardLongPressedHandler(GraphicCard3d card)
        {
            var cardPosInScreenSpace = _sessionCards.MainCamera.WorldToScreenPoint(card.transform.position);
            _sessionHUD.ShowToolTipForCard(card, cardPosInScreenSpace);
        }

        /// <summary>
        /// Taps only matter for mulligan cards, where they toggle whether the card is marked for
        /// replacement.
        /// </summary>
        private void CardTappedHandler(GraphicCard3d card)
        {
            if (card.IsMulliganCard)
            {
                card.ToggleMulliganSelection();
            }
        }

        /// <summary>
        /// Sends LaunchFuryCommand only when fury is unleashable for the owner and it is the
        /// owner's turn. While the button counts as long-pressed, releasing it sends nothing, so
        /// reading the tooltip does not launch fury.
        /// </summary>
        private void FuryButtonPannedAndReleasedHandler()
        {
            if (_gameSession.IsFuryUnleashable(_owner) && IsPlaying(_owner) && !_sessionHUD.IsPlayerFuryButtonLongPressed)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionFuryActivation);
                var command = new LaunchFuryCommand
                {
                    TargetPlayerType = PlayerType.Player,
                    Sender = _owner,
                    Receiver = ActorType.Server
                };
                SendCommand(command);
            }
        }

        private void PlayerFuryButtonLongPressedHandler()
        {
            FuryButtonLongPressedHandler(_owner);
        }

        private void OpponentFuryButtonLongPressedHandler()
        {
            FuryButtonLongPressedHandler(_opponent);
        }

        /// <summary>
        /// Only works during the owner's turn, even for the opponent's button. The opponent's fury
        /// tooltip is always shown then. The owner's tooltip is shown only when fury is
        /// unleashable, and otherwise the fury-available rule text appears.
        /// </summary>
        private void FuryButtonLongPressedHandler(ActorType player)
        {
            if (IsPlaying(_owner))
            {
                if (_gameSession.IsFuryUnleashable(player) || player == _opponent)
                {
                    var cardIndex = _gameSession.GetAssociatedFuryCardIndex(player);
                    _sessionHUD.ShowToolTipForFury(cardIndex);
                }
                else if (player == _owner)
                {
                    _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.CONTEXTUAL_RULE_GAME_FURY_AVAILABLE));
                }
            }
        }

        private void FuryButtonLongPressReleasedHandler()
        {
            _sessionHUD.HideToolTips();
        }

        /// <summary>
        /// Starts a character drag. If CanMove fails, the need-more-move rule is shown. If CanMove
        /// passes but IsPositionSync does not, nothing happens. Otherwise the ghost takes the
        /// character's pose and remaining move count and the real model is hidden. _isMovingRabbid
        /// then routes later touch moves to HandleRabbidDrag and the touch end to HandleRabbidDrop.
        /// </summary>
        private void CharacterPressedHandler(RabbidCharacter rabbid)
        {
            if (CanMove(_owner))
            {
                if (IsPositionSync(_owner))
                {
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsStartPositionSelection);
                    _isMovingRabbid = true;
                    var remainingMoves = _gameSession.GetCharacterRemainingMoves(_owner);
                    _ghost.Setup(rabbid.transform.position, rabbid.transform.rotation, remainingMoves);
                    rabbid.ActivateRenderers(false);
                }
            }
            else
            {
                _sessionHUD.ShowContextualRuleText(Strings.Get(StringID.CONTEXTUAL_RULE_GAME_NEED_MORE_MOVE));
            }
        }

        private void CharacterStatusLongPressedHandler(RabbidCharacter rabbid)
        {
            _sessionHUD.ShowToolTipForRabbid(rabbid);
        }

        private void CharacterStatusReleasedHandler(RabbidCharacter rabbid)
        {
            _sessionHUD.HideToolTips();
        }

        /// <summary>
        /// Both avatars share this behaviour. Hand cards are made non-interactive while the
        /// profiles are shown, and AvatarReleasedHandler restores them.
        /// </summary>
        private void PlayerAvatarLongPressedHandler()
        {
            ShowProfilesWidgets();
            _sessionCards.EnableHandCardsInteractions(false);
        }

        private void OpponentAvatarLongPressedHandler()
        {
            ShowProfilesWidgets();
            _sessionCards.EnableHandCardsInteractions(false);
        }

        private void AvatarReleasedHandler()
        {
            _sessionHUD.HideProfilesWidgets();
            _sessionCards.EnableHandCardsInteractions(true);
        }

        /// <summary>
        /// Only asks for confirmation. The concession itself happens in
        /// ConfirmConcededButtonHandler, which runs only when the Yes action is chosen.
        /// </summary>
        private void OptionsConcedeButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            var confirmPopup = GenericPopup.OpenPopup(Strings.Get(StringID.INGAME_BTN_CONCEDE), Strings.Get(StringID.INGAME_DESC_CONCEDE), EPopupType.Confirm);
            confirmPopup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
            confirmPopup.SetConfirmAction(ConfirmConcededButtonHandler, Strings.Get(StringID.GENERAL_BTN_YES));
        }

        /// <summary>
        /// Back-key listeners are removed and the options panel is revoked before GiveUp, so no
        /// further back or options input reaches the session after conceding.
        /// </summary>
        private void ConfirmConcededButtonHandler()
        {
            MsdkHandler.Instance.PopAllAndroidBackKeyListnersAndDisable();
            _sessionHUD.Options.Revoke();
            GiveUp();
        }
        #endregion

        #region Input handling
        /// <summary>
        /// Runs on touch moves unless a slot pan, a character drag or a pending card play is in
        /// progress. The first active touch is used as the pointer.
        /// </summary>
        private void HandleHandCardZoom()
        {
            if (_isPanningSlot || _isMovingRabbid || _waitingForCardPlayed)
            {
                return;
            }

            var touchPos = TouchManager.Instance.ActiveTouches[0].Position;
            var hitInfo = TouchManager.Instance.GetHitTarget(touchPos);
            // Hit-testing only counts while the first touch layer is active, so a disabled hand
            // layer cannot select cards.
            if (hitInfo != null && TouchManager.Instance.Layers[0].isActiveAndEnabled)
            {
                var touchedCard = hitInfo.GetComponent<GraphicCard3d>();
                if (touchedCard != null && touchedCard.IsHandCard)
                {
                    CardEnteredHandler(touchedCard);
                }
            }

            if (_selectedCard != null)
            {
                // Back inside the hand zone, the card is reselected in place and loses its dragged
                // state. Releasing it there then goes through the unselect path instead of playing
                // it.
                if (IsTouchPointInHandZone(touchPos))
                {
                    CardEnteredHandler(_selectedCard);
                    SelectCard(_selectedCard);
                    _selectedCard.IsDragged = false;
                }
                else if (IsPlaying(_owner))
                {
                    // Drag setup runs once per drag, because IsDragged stays true until the touch
                    // returns to the hand or the card is released.
                    if (!_selectedCard.IsDragged)
                    {
                        InitSelectedCardForDrag();
                    }

                    var touchPosInWp = _sessionCards.MainCamera.ScreenToWorldPoint(touchPos);
                    // We offset the card so that it is visible during the drag.
                    _selectedCard.transform.position = new Vector3(touchPosInWp.x, touchPosInWp.y + 20f, 0f);
                    ForceHideCardToolTip();
                }
            }
        }

        /// <summary>
        /// On touch end, unless a played card is already awaiting the server, the selected card's
        /// slot feedback and tooltip are always cleared. A card dragged out of the hand during the
        /// owner's turn is played if it is in the playable list. Every other case returns the card
        /// to the hand.
        /// </summary>
        private void HandleSelectedCardReleased()
        {
            if (_selectedCard != null && !_waitingForCardPlayed)
            {
                CardReleasedHandler(_selectedCard);
                ForceHideCardToolTip();
                var isPlayableCard = _gameSession.GetPlayableCards(_owner).Contains(_selectedCard.LogicCard);

                if (_selectedCard.IsDragged && IsPlaying(_owner) && isPlayableCard)
                {
                    InputEventsHandler.OnCardUnselected(_selectedCard);
                    // The card is marked as waiting before the command is sent.
                    // _waitingForCardPlayed then blocks further selection, zoom and release
                    // handling until the play resolves.
                    SetCardAsWaitingForPlay(_selectedCard);
                        var command = new PlayCardCommand
                        {
                            Sender = _owner,
                            Receiver = ActorType.Server,
                            TargetPlayerType = PlayerType.Player,
                        CardId = _selectedCard.LogicCard.SessionId
                        };
                        SendCommand(command);
                    }
                else
                {
                    if (_selectedCard.IsDragged && IsPlaying(_owner) && !isPlayableCard)
                    {
                        string contextualRule;
                        // Picks the refusal message. Example: with energy 3, a cost of 2 and a
                        // card that would fumble, the fumble text is shown. With energy 1 and a
                        // cost of 2, the mana text is shown even if the card would also fumble.
                        if (_gameSession.GetCharacterCurrentEnergy(_owner) >= _selectedCard.LogicCard.ManaCost
                                && _gameSession.WillCardFumbleOnEquip(_selectedCard.LogicCard))
                        {
                            contextualRule = Strings.Get(StringID.CONTEXTUAL_RULE_FUMBLE_GENERAL);
                        }
                        else
                        {
                            contextualRule = Strings.Get(StringID.CONTEXTUAL_RULE_GAME_NOT_ENOUGH_MANA);
                        }
                        _sessionHUD.ShowContextualRuleText(contextualRule, 4f);
                    }
                    // Also reached by a plain hover-and-release without dragging.
                    _selectedCard.ChangeLayer(Layer.SlotZoom);
                    UnSelectCard(_selectedCard);
                }
            }
        }

        /// <summary>
        /// Decides whether tile highlights survive this touch end. The flag is set when any touch
        /// hit a transform that has no GraphicCard3d. If that happened, or a slot was tapped, the
        /// selection is kept. Otherwise every board tile is deselected. Either way _hasCurrentClick
        /// ends false, and the tiles are redrawn.
        /// </summary>
        private void HandleGroundTilesUnselection(TouchEventArgs e)
        {
            var isTouchedInHandCard = false;

            if (e != null)
            {
                foreach (ITouch touch in e.Touches)
                {
                    if (touch.Hit != null && touch.Hit.Transform.GetComponent<GraphicCard3d>() == null)
                        isTouchedInHandCard = true;
                }
            }
             
            if (isTouchedInHandCard || _hasCurrentClick)
            {
                _hasCurrentClick = false;
            }
            else
            {
                foreach (GroundTile groundTile in _sessionArena.BoardTiles)
                {
                    groundTile.SetSelected(false);
                }
            }

            DisplayGroundTiles();
            // Move range is shown only during the owner's turn and before they have asked to end
            // it.
            if (IsPlaying(_owner) && !_endTurnRequestedByPlayer)
            {
                DisplayTilesInRange(_owner);
            }
        }

        /// <summary>
        /// Tracks a character drag. A tile is selected only when its own transform is the hit, so a
        /// hit on a child object selects none. With a tile under the touch, the ghost slides to
        /// that tile's x and the preview count drops by the distance. Example: 3 remaining moves,
        /// current index 2, target index 4 gives 3 - 2 = 1.
        /// </summary>
        private void HandleRabbidDrag(TouchEventArgs e)
        {
            if (!_isMovingRabbid)
            {
                return;
            }

            if (e.Touches == null || e.Touches.Count == 0)
            {
                return;
            }

            var remainingMoves = _gameSession.GetCharacterRemainingMoves(_owner);
            var hit = e.Touches[0].Hit;
            GroundTile hitGt = null;
            foreach (GroundTile groundTile in _sessionArena.BoardTiles)
            {
                if (hit != null && hit.Transform != null)
                {
                    groundTile.SetSelected(groundTile.transform.Equals(hit.Transform));
                    if (groundTile.IsSelected())
                    {
                        hitGt = groundTile;
                    }
                }
                else
                {
                    groundTile.SetSelected(false);
                }
            }

            var position = -1;
            var rabbid = GetRabbid(_owner);
            if (hitGt != null)
            {
                // The ghost leaves the start point here, so the real character is shown again at
                // its origin while the ghost previews the target.
                if (_ghost.AtInitialPos)
                {
                    rabbid.ActivateRenderers(true);
                }
                var pos = _ghost.transform.position;
                
                pos.x = hitGt.transform.position.x;
                _ghost.Show(pos);
                // The tile's index in BoardTiles is used as its logical position.
                position = _sessionArena.BoardTiles.IndexOf(hitGt);
                var currentPosition = _gameSession.GetCharacterPosition(_owner);
                remainingMoves -= Mathf.Abs(currentPosition - position);
            }
            else if (!_ghost.AtInitialPos)
            {
                _ghost.ShowAtInitialPos(rabbid.transform.position);
                rabbid.ActivateRenderers(false);
            }
            
            // -1 is passed when no tile is targeted, and the full remaining count is then
            // displayed.
            DisplayTilesInRange(_owner, position);
            _ghost.SetDisplayedMoveValue(remainingMoves);
        }

        /// <summary>
        /// Commits the drag to the first selected tile, if any, and always ends it. The selection
        /// it reads is what HandleGroundTilesUnselection left just before in the same touch end.
        /// </summary>
        private void HandleRabbidDrop()
        {
            if (!_isMovingRabbid)
            {
                return;
            }

            var gt = _sessionArena.BoardTiles.FirstOrDefault((groundTile) => groundTile.IsSelected());
            if (gt != null)
            {
                LaunchMove(_sessionArena.BoardTiles.IndexOf(gt));
            }

            ResetMovingRabbid();
        }

        /// <summary>
        /// The move is applied locally before the server is told. SimulateRabbidMoveEvent receives
        /// the pre-move CurrentPosition as the starting point.
        /// </summary>
        private void LaunchMove(int position)
        {
            var rabbid = GetRabbid(_owner);
            rabbid.LaunchMoveFx();
            SimulateRabbidMoveEvent(position, rabbid.CurrentPosition);
            SendMoveCommand(position);
        }

        private void SimulateRabbidMoveEvent(int destination, int initialPosition)
        {
            // The move arguments are built as if they had come from an event, so TreatMove
            // animates the move in anticipation of the server's confirmation.
            var args = new CharacterMovedArgs
            {
                EventActor = _owner,
                Destination = destination,
                InitialPosition = initialPosition
            };

            TreatMove(args);

            Log(string.Format("Move from {0} to {1} by anticipation", initialPosition, destination), _owner);
        }

        private void SendMoveCommand(int position)
        {
            var command = new MoveActionCommand
            {
                TargetPlayerType = PlayerType.Player,
                Position = position,
                Sender = _owner,
                Receiver = ActorType.Server
            };
            SendCommand(command);
        }

        /// <summary>
        /// Graphic-event handler that cancels any in-progress character drag and card selection,
        /// then completes the event so the next one can run.
        /// </summary>
        private void ResetPendingInputs(GraphicEvent graphicEvent)
        {
            ResetMovingRabbid();
            ResetSelectedCard();
            graphicEvent.OnEventDone();
        }

        private void ResetMovingRabbid()
        {
            // Only acts while the ghost is shown. It restores the character's renderers and clears
            // _isMovingRabbid.
            if (_ghost.IsActive)
            {
                var movingRabbid = GetRabbid(_owner);
                movingRabbid.ActivateRenderers(true);

                _ghost.Hide();
                _isMovingRabbid = false;
            }
        }

        /// <summary>
        /// Follows the same return-to-hand steps as HandleSelectedCardReleased but never sends a
        /// command.
        /// </summary>
        private void ResetSelectedCard()
        {
            if (_selectedCard != null)
            {
                _selectedCard.ChangeLayer(Layer.SlotZoom);
                CardReleasedHandler(_selectedCard);
                UnSelectCard(_selectedCard);
            }
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Existing tooltips are hidden at once, and the card tooltip appears only after
        /// _showCardToolTipDelay. Stopping this coroutine before the delay ends means no tooltip is
        /// shown.
        /// </summary>
        private IEnumerator CoCardLongPress(GraphicCard3d card)
        {
            _sessionHUD.HideToolTips();
            yield return new WaitForSeconds(_showCardToolTipDelay);
            CardLongPressedHandler(card);
        }
        #endregion

        #region Graphic events
        /// <summary>
        /// The matching hand card is deactivated, not destroyed. The event is completed even when
        /// the arguments are of another type or no hand card matches.
        /// </summary>
        private void HideHandCardToDestroy(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardEventArgs;
            if (args != null)
            {
                var handCard = _sessionCards.FindHandCard(args.Card);
                if (handCard != null)
                {
                    handCard.gameObject.SetActive(false);
                }
            }
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Refreshes the displayed mana cost of every hand card in one step, then completes the
        /// event.
        /// </summary>
        private void UpdateHandCardsCost(GraphicEvent graphicEvent)
        {
            var handCards = _sessionCards.GethandCards();
            foreach (var handCard in handCards)
            {
                SetManaCost(handCard);
            }
            graphicEvent.OnEventDone();
        }
        #endregion

        #region Trails
        /// <summary>
        /// Like the other trail handlers here, the graphic event is handed to PlayTrail instead of
        /// being completed in this method. The draw trail takes only an end point, the player
        /// avatar.
        /// </summary>
        private void PlayDrawTrail(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.MulliganDrawCard);
            var trail = _graphicDataBank.TrailGameObjects.PlayerDrawTail;
            var destination = _sessionHUD.AvatarZone.PlayerAvatarImage.transform.position;
            var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, destination);
            _fxManager.PlayTrail(generatedTrail, graphicEvent);
        }

        /// <summary>
        /// The heal trail runs from the wound pile button to the player avatar.
        /// </summary>
        private void PlayHealTrail(GraphicEvent graphicEvent)
        {
            var trail = _graphicDataBank.TrailGameObjects.PlayerHealTrail;
            var wpBtn = _sessionHUD.Buttons.WoundPileButton.transform.position;
            var avatar = _sessionHUD.AvatarZone.PlayerAvatarImage.transform.position;

            var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, wpBtn, avatar);
            _fxManager.PlayTrail(generatedTrail, graphicEvent);
        }

        /// <summary>
        /// The discard trail runs from the player's slot of the discarded card's type to the wound
        /// pile button, using a prefab chosen by card type. Wrong argument types are logged and the
        /// event is still completed.
        /// </summary>
        private void PlaySlotCardDiscardedTrail(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardDiscardedFromSlotArgs;
            if (args != null)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionWoundPileTrail);
                var trail = AssetLoadingUtilities.LoadPlayerDiscardTrailPrefab(args.Card.CardType);
                var slot = _sessionHUD.Slots.GetGraphicSlot(true, args.Slot.Type);
                var destination = slot.transform.position;
                var wpBtn = _sessionHUD.Buttons.WoundPileButton.transform.position;

                var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, destination, wpBtn);
                _fxManager.PlayTrail(generatedTrail, graphicEvent);
            }
            else
            {
                Debug.LogErrorFormat("PlaySlotCardDiscardedTrail - Invalid args: {0}", graphicEvent.Args.GetType().Name);
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Plays a trail from the played hand card to the wound pile button. Every branch that
        /// plays no trail completes the event itself.
        /// </summary>
        private void PlayCardPlayedTrail(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardEventArgs;
            if (args != null)
            {
                var playedCard = _sessionCards.FindHandCard(args.Card);
                if (playedCard != null)
                {
                    SoundManager.Instance.PlaySound(GameSound.GameSessionWoundPileTrail);
                    var trail = AssetLoadingUtilities.LoadPlayerDiscardTrailPrefab(args.Card.CardType);
                    // This little hack compensate the game session HUD camera being perpendicular to 
                    // the game session camera, so giving it for wp btn a position from game session camera projected
                    // in hud camera world space gives us a "vertical" hud camera projection of the card.
                    if (trail != null)
                    {
                        // The card's position goes from main camera world space to screen space,
                        // then into HUD front camera world space, so both trail ends share the
                        // HUD's coordinates.
                        var cardPos = _sessionCards.MainCamera.WorldToScreenPoint(playedCard.transform.position);
                        cardPos = _sessionHUD.ScenesObjects.HudFrontCamera.ScreenToWorldPoint(cardPos);
                        var wpBtn = _sessionHUD.Buttons.WoundPileButton.transform.position;
                        var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, cardPos, wpBtn);
                        _fxManager.PlayTrail(generatedTrail, graphicEvent);
                    }
                    else
                    {
                        graphicEvent.OnEventDone();
                    }
                }
                else
                {
                    Debug.LogErrorFormat("PlayCardPlayedTrail Cannot find hand card: {0}", args.Card.CardInfo.Name);
                    graphicEvent.OnEventDone();
                }
            }
            else
            {
                Debug.LogErrorFormat("PlaySpecialCardTrail called with an invalid type of args: {0}", graphicEvent.Args.GetType().Name);
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// The first inactive mulligan card picks which trail to play, by its index. If no card is
        /// inactive, mcard is null and IndexOf returns -1. An index outside MulliganTrails that
        /// raises ArgumentOutOfRangeException is logged, and the event is then completed.
        /// </summary>
        private void DisplayMulliganTrail(GraphicEvent graphicEvent)
        {
            var cards = _sessionCards.GraphicMulligan.GraphicCards;
            var mcard = cards.FirstOrDefault(mulliganCard => !mulliganCard.gameObject.activeSelf);

            try
            {
                SoundManager.Instance.PlaySound(GameSound.MulliganDrawCard);
                var trail = _graphicDataBank.TrailGameObjects.MulliganTrails[cards.IndexOf(mcard)];
                var endTrajectory = _sessionHUD.AvatarZone.PlayerAvatarImage.transform.position;
                var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, endTrajectory);
                _fxManager.PlayTrail(generatedTrail, graphicEvent);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Debug.LogError(e.Message + " /Card: " + mcard + " /cardIndex: " + cards.IndexOf(mcard) );
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Uses the same inactive-card lookup as DisplayMulliganTrail, but plays the trail in
        /// reverse through ReversePlayTrail. The event is forwarded only when the arguments are
        /// CardDrawnArgs.
        /// </summary>
        private void DisplayRerollTrail(GraphicEvent graphicEvent)
        {
            var cards = _sessionCards.GraphicMulligan.GraphicCards;
            var args = graphicEvent.Args as CardDrawnArgs;
            // The new card is activated when this graphic event is treated (and SetCard called on mulligan card)
            // So the card we're looking for is the first one in the not active state.
            var card = cards.Find(c => !c.gameObject.activeSelf);

            if (args != null)
            {
                SoundManager.Instance.PlaySound(GameSound.MulliganDrawCardRerollTrail);
                SoundManager.Instance.PlaySound(GameSound.MulliganDrawCard);
                var trail = _graphicDataBank.TrailGameObjects.MulliganTrails[cards.IndexOf(card)];
                var endTrajectory = _sessionHUD.AvatarZone.PlayerAvatarImage.transform.position;
                var generatedTrail = _fxManager.GenerateTrail(trail, _sessionHUD.ScenesObjects.HudFront.transform, endTrajectory);
                _fxManager.ReversePlayTrail(generatedTrail, 0.5f, graphicEvent);
            }
        }
        #endregion

        #region Camera & FX methods

        /// <summary>
        /// A back stab uses the same framing as a contact. The player argument does not affect the
        /// result.
        /// </summary>
        private Dictionary<string, Vector3> GetBackStabCameraPosition(ActorType player)
        {
            return GetContactCameraPosition();
        }

        /// <summary>
        /// Centres the camera between both players at the max-zoom height and depth and keeps the
        /// current rotation. Example: players at local x 100 and 300 give camera x 200.
        /// </summary>
        private Dictionary<string, Vector3> GetContactCameraPosition()
        {
            var positionAndRotation = new Dictionary<string, Vector3>();
            var contactCameraX = (_player1.transform.localPosition.x + _player2.transform.localPosition.x) * 0.5f; 
            var contactCameraPos = new Vector3(contactCameraX, _cameraMaxZoomPosY, _cameraMaxZoomPoZ);

            positionAndRotation["position"] = contactCameraPos;
            positionAndRotation["rotation"] = _sessionArena.MainCamera.transform.localRotation.eulerAngles;
            return positionAndRotation;
        }

        /// <summary>
        /// Starts from the contact framing and then moves along the line toward the current camera
        /// by (logicalDist - 2) * 200 units, then re-centres on x.
        /// </summary>
        private Dictionary<string, Vector3> GetDistanceCameraPosition(ActorType player, int logicalDist)
        {
            var positionAndRotation = new Dictionary<string, Vector3>();
            var currentTransform = _sessionArena.MainCamera.transform;
            var distanceCameraX = (_player1.transform.localPosition.x + _player2.transform.localPosition.x) * 0.5f;
            var distanceCameraPos = new Vector3(distanceCameraX, _cameraMaxZoomPosY, _cameraMaxZoomPoZ);
            var distanceVector = currentTransform.localPosition - distanceCameraPos;
            // Example: logicalDist 4 moves 400 units toward the current camera, and logicalDist 2
            // stays on the contact point. If the camera already sits on that point, Unity's
            // Normalize returns zero and newPos equals the contact point.
            var newPos = distanceCameraPos + Vector3.Normalize(distanceVector) * (logicalDist - 2) * 200f;

            newPos.x = distanceCameraX;

            // The camera never gets a target with a lower z than it already has. In that case it
            // keeps its current position.
            if (newPos.z < currentTransform.localPosition.z)
            {
                newPos = currentTransform.localPosition;
            }

            positionAndRotation["position"] = newPos;
            positionAndRotation["rotation"] = currentTransform.localRotation.eulerAngles;
            return positionAndRotation;
        }

        /// <summary>
        /// Frames the owner's character, offset on x by _cameraEndDecalX, with a fixed height,
        /// depth and 12.5 degree pitch.
        /// </summary>
        private Dictionary<string, Vector3> GetEndGameCameraPosition()
        {
            var positionAndRotation = new Dictionary<string, Vector3>();
            var rabbid = GetRabbid(_owner);
            var endGameCameraX = rabbid.transform.localPosition.x + _cameraEndDecalX;
            var endGameCameraPos = new Vector3(endGameCameraX, _cameraEndPosY, _cameraEndPosZ);
            positionAndRotation["position"] = endGameCameraPos;
            positionAndRotation["rotation"] = new Vector3(12.5f, 0f, 0f);
            return positionAndRotation;
        }

        /// <summary>
        /// Maps the camera's x delta to one of three offsets. Example: with a threshold of 10 and a
        /// decal of 5, a delta of 12 gives 5, -12 gives -5, and exactly 10 gives 0 because the
        /// comparisons are strict.
        /// </summary>
        private float ComputeZoomFxDecal(float cameraTargetDeltaX)
        {
            if (cameraTargetDeltaX > _cameraDecalXOnZoomThreshold)
            {
                return _zoomFxDecalX;
            }
            else if (cameraTargetDeltaX < -_cameraDecalXOnZoomThreshold)
            {
                return -_zoomFxDecalX;
            }

            return 0;
        }

        /// <summary>
        /// Graphic-event wrapper that shows the attack overlay and completes the event at once.
        /// RemoveOverlay mirrors it.
        /// </summary>
        private void DisplayOverlay(GraphicEvent graphicEvent)
        {
            DisplayOverlay(true);
            graphicEvent.OnEventDone();
        }

        private void RemoveOverlay(GraphicEvent graphicEvent)
        {
            DisplayOverlay(false);
            graphicEvent.OnEventDone();
        }

        private void DisplayOverlay(bool on)
        {
            _attackOverlay.SetActive(on);
        }

        /// <summary>
        /// Toggles the HUD front overlay, which is separate from the attack overlay controlled by
        /// DisplayOverlay.
        /// </summary>
        private void DisplayOverlayFront(bool on)
        {
            _sessionHUD.ScenesObjects.HUDOverlayFront.SetActive(on);
        }
        #endregion
    }
}
