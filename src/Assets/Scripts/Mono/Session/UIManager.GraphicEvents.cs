/*
 * Turns queued graphic events from the game session into visuals and sound: health, armor, the
 * wound pile, board tiles, the HUD, character animations, fury and projectile or trail effects.
 * Each handler reads the event's Args, often by type, and acts only when the type matches. It then
 * calls OnEventDone, or it passes the event to a longer animation, coroutine or effect and does
 * not complete it itself. Handlers that show an effect on one side compare the event's actor with
 * _owner, so true always means the local player's side of the HUD. Board-facing handlers keep each
 * rabbid's CurrentPosition in step with the session's positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Localization;
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Session
{
    public partial class UIManager : MonoBehaviour
    {
        #region Character Health

        /// <summary>
        /// Starts the stat icon effect and completes the event at once, so the queue does not wait
        /// for the icon to finish. Args of any other type skip the effect but still complete the
        /// event.
        /// </summary>
        void ShowStatIconFx(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIStatsFxArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                _sessionHUD.PlayStatIconFx(rabbid, args.RabbidStat, args.Amount);
            }
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// The matching case passes the event to PlayGainStatFx and does not complete it here. Only
        /// the mismatched case completes it directly, so the queue is never left waiting on an
        /// effect that was never started.
        /// </summary>
        void PlayRabbidGainStatFx(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIStatsFxArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);

                rabbid.PlayGainStatFx(args.RabbidStat, graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        void SetHealth(GraphicEvent graphicEvent)
        {
            // -1 marks "not found". Zero stays valid, because a character can be left with no
            // health: UIDamageArgs with RemainingHealth 0 passes the >= 0 check and sets the bar
            // to 0.
            int remainingHealth = -1;
            if (graphicEvent.Args is UIDamageArgs)
            {
                remainingHealth = ((UIDamageArgs)graphicEvent.Args).RemainingHealth;
            }
            else if(graphicEvent.Args is CharacterHealedArgs)
            {
                remainingHealth = ((CharacterHealedArgs)graphicEvent.Args).RemainingHitPoints;

                // Play the healed sfx
                RabbidCharacter rabbid = GetRabbid(graphicEvent.Args.EventActor);
                // The heal sound plays only for CharacterHealedArgs. Damage updates the bar
                // silently.
                SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsHeal, rabbid.gameObject);
            }

            if(remainingHealth >= 0)
                UpdateHealth(graphicEvent.Args.EventActor, remainingHealth);
            else
                Debug.LogWarning("SetHealth - Cannot get back the remaining health");
            
            graphicEvent.OnEventDone();
        }

        void PlayHealAnimation(GraphicEvent graphicEvent)
        {
            // The heal animation is only triggered here. The event completes right away, so later
            // events do not wait for the animation to end.
            RabbidCharacter rabbid = GetRabbid(graphicEvent.Args.EventActor);
            rabbid.PlayHealAnimation();
            graphicEvent.OnEventDone();
        }

        void UpdateHealth(ActorType player, int hp)
        {
            // The HUD keeps one bar per side, and the bool picks the local player's side when
            // player equals _owner.
            _sessionHUD.UpdateHealth(hp, player == _owner);
        }

        #endregion

        #region Character Armor

        void SetArmor(GraphicEvent graphicEvent)
        {
            // Any args that are not ArmorUpdatedArgs leave the armor display unchanged but still
            // complete the event.
            var args = graphicEvent.Args as ArmorUpdatedArgs;
            if (args != null)
            {
                UpdateArmor(graphicEvent.Args.EventActor, args.RemainingArmor);

                // Play the gained armor sfx
                if (args.Amount > 0)
                {
                    RabbidCharacter rabbid = GetRabbid(args.EventActor);
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsGainArmor, rabbid.gameObject);
                }
            }

            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Sets both sides at once, for example when syncing the whole HUD rather than reacting to
        /// one event.
        /// </summary>
        void UpdateArmors(int ownerArmor, int opponentArmor)
        {
            UpdateArmor(_owner, ownerArmor);
            UpdateArmor(_opponent, opponentArmor);
        }

        void UpdateArmor(ActorType player, int armor)
        {
            _sessionHUD.UpdateArmor(armor, player == _owner);
        }

        #endregion

        #region Wound Pile

        /// <summary>
        /// Has no visual of its own. It only completes the event, so the queue moves on.
        /// </summary>
        void PlayWoundPileFX(GraphicEvent graphicEvent)
        {
            graphicEvent.OnEventDone();
        }

        void RemoveCardFromWoundPile(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardHealedArgs;
            if (args != null)
            {
                // The session card is mapped to its 3D card in the wound pile. If no graphic card
                // matches, nothing is removed or destroyed.
                GraphicCard3d card = _sessionCards.GraphicWound.FindCard(args.Card);
                if (card != null)
                {
                    // The card is taken out of the pile before its GameObject is destroyed, so the
                    // pile holds no reference to a destroyed object.
                    _sessionCards.GraphicWound.RemoveCard(card);

                    Destroy(card.gameObject);

                    // Once the last card is gone, the button is disabled, because ToggleWoundPile
                    // refuses to open an empty pile.
                    if (_sessionCards.GraphicWound.IsEmpty)
                        _sessionHUD.Buttons.WoundPileButton.interactable = false;
                }
            }

            graphicEvent.OnEventDone();
        }

        void ToggleWoundPile()
        {
            // The click sound plays even when the toggle is refused just below.
            SoundManager.Instance.PlaySound(GameSound.GameSessionWoundPileButton);

            // A closed, empty pile cannot be opened. An open pile can still be closed after it has
            // been emptied.
            if (_sessionCards.GraphicWound.IsEmpty && !_sessionCards.IsWoundPileOpened)
                return;

            // ToggleWoundPile on the card set returns the new state. Every following step follows
            // that state, and DisplayGroundTiles must run after it because it reads
            // GraphicWound.IsOpened to decide whether to light reachable tiles.
            bool isOpen = _sessionCards.ToggleWoundPile();
            DisplayOverlayFront(isOpen);
            _sessionHUD.SetWoundPileZone(isOpen);
            DisplayGroundTiles();

            // Handlers are added on open and removed on close. C# events add a duplicate handler
            // on every +=, so the alternation keeps exactly one subscription while the pile is
            // open.
            if (isOpen)
                RegisterWoundPileTouches();
            else
                UnregisterWoundPileTouches();

            // Clears the outside-click tracking, so a touch begun before the toggle does not count
            // against the new state.
            _hasCurrentClickOutsideWoundPile = false;

            SoundManager.Instance.SetContextState(isOpen ? ContextState.WoundPile : ContextState.GameResumed);

            // A back-key listener is pushed on open and popped on close, keeping the MSDK listener
            // stack balanced as long as the opens and closes alternate.
            if (isOpen)
                MsdkHandler.Instance.PushAndroidBackKeyListner(WoundPileButtonHandler, false);
            else
                MsdkHandler.Instance.PopAndroidBackKeyListner();
        }

        /// <summary>
        /// Closes the pile only when it is open and undoes the overlay, zone, touch handlers and
        /// sound context that opening set. A closed pile just completes the event.
        /// </summary>
        void ForceCloseWoundPile(GraphicEvent graphicEvent)
        {
            if (_sessionCards.GraphicWound.IsOpened)
            {
                _sessionCards.ForceCloseWoundPile();
                DisplayOverlayFront(false);
                _sessionHUD.SetWoundPileZone(false);

                UnregisterWoundPileTouches();

                SoundManager.Instance.SetContextState(ContextState.GameResumed);
            }

            graphicEvent.OnEventDone();
        }

        void DisplayWoundPileShineFx(GraphicEvent graphicEvent)
        {
            // The shine is placed on the wound pile button and receives the event, so completion
            // is left to the FX manager.
            _fxManager.PlayShineFx(_graphicDataBank.ShineFx.WoundPileShinePrefab, _sessionHUD.Buttons.WoundPileButton.transform, graphicEvent);
        }

        void RegisterWoundPileTouches()
        {
            TouchManager.Instance.TouchesBegan += TouchesBeganInWoundPileHandler;
            TouchManager.Instance.TouchesEnded += TouchesEndedInWoundPileHandler;
        }

        void UnregisterWoundPileTouches()
        {
            TouchManager.Instance.TouchesBegan -= TouchesBeganInWoundPileHandler;
            TouchManager.Instance.TouchesEnded -= TouchesEndedInWoundPileHandler;
        }

        #endregion

        #region Tiles

        /// <summary>
        /// Skips all tile work while graphic events are still pending, so tiles are not lit for
        /// positions that are about to change.
        /// </summary>
        void DisplayGroundTiles()
        {
            if (_graphicEventManager.WaitingForGraphicEvents)
                return;

            // Reachable tiles are lit only when the playing actor can move, has a synced position,
            // has no card selected and the wound pile is closed. In every other case the board is
            // dimmed.
            if (CanMove(_playingActor) && IsPositionSync(_playingActor)
                && _selectedCard == null && !_sessionCards.GraphicWound.IsOpened)
            {
                HighlightReachablesPositions(_playingActor);
            }
            else
            {
                UnlightTiles();
            }

            // The local player's own tile is marked on top of the result above, but only on their
            // turn.
            if(IsPlaying(_owner) && IsPositionSync(_owner))
            {
                _sessionArena.BoardTiles[_gameSession.GetCharacterPosition(_owner)].HighlightForCurrentPlayer();
            }
        }

        /// <summary>
        /// Lights every tile whose index is among the reachable positions and dims the rest, so
        /// each tile is set on every call. For example, with 6 tiles and reachable positions {1,
        /// 2}, tiles 1 and 2 are highlighted and 0, 3, 4 and 5 are dimmed.
        /// </summary>
        void HighlightReachablesPositions(ActorType player)
        {
            bool isOwner = IsPlaying(_owner);
            // Light and dim strength is 1 on the local player's turn and 0.5 on the opponent's.
            // The bool also tells HighLight whose turn it is.
            float unlightValue = isOwner ? 1 : 0.50f;

            List<int> tilesID = _gameSession.GetReachablePositionsWithMoveAction(player).ToList();
            for (int i = 0; i < _sessionArena.BoardTiles.Count; ++i)
            {
                GroundTile tile = _sessionArena.BoardTiles[i];
                if (tilesID.IndexOf(i) != -1)
                    tile.HighLight(unlightValue, isOwner);
                else
                    tile.Unlight(unlightValue);
            }
        }

        void UnlightTiles()
        {
            // Uses the same scale as HighlightReachablesPositions: 0.5 on the opponent's turn, 1
            // otherwise.
            _sessionArena.UnlightTiles(IsPlaying(_opponent) ? 0.50f : 1);
        }

        void DisplayTilesInRange(ActorType player)
        {
            // -1 means "no override", so the range is measured from the player's current position.
            DisplayTilesInRange(player, -1);
        }

        void DisplayTilesInRange(ActorType player, int overridenPosition)
        {
            // The weapon and its status are read for _owner, while the positions are measured from
            // player.
            var weapon = _gameSession.GetWeapon(_owner);
            if (weapon != null)
            {
                CardActivationStatus weaponActivationStatus = _gameSession.GetCardActivationStatus(weapon);
                // Heavy or already-used weapons leave every tile as it was, and so does having no
                // weapon at all. Range is shown only for a weapon that can attack now.
                if (weaponActivationStatus != CardActivationStatus.Heavy && 
                    weaponActivationStatus != CardActivationStatus.AlreadyUsedThisTurn)
                {
                    int attackRange = weapon.GetAttackRange();
                    // A negative overridenPosition measures range from the player's real position.
                    // Any other value measures it from that tile, which lets range be previewed
                    // from a position not yet reached.
                    List<int> tilesInRange = overridenPosition < 0 ? _gameSession.GetPositionsInAttackRange(player, attackRange).ToList()
                        : _gameSession.GetPositionsInAttackRange(player, overridenPosition, attackRange).ToList();
                    int opponentId = _gameSession.GetCharacterPosition(_opponent);

                    for (int i = 0; i < _sessionArena.BoardTiles.Count; ++i)
                    {
                        GroundTile tile = _sessionArena.BoardTiles[i];
                        bool isTileInRange = tilesInRange.Contains(i);
                        // A tile in range is flagged when the opponent stands on it. Tiles out of
                        // range have their range marker hidden, so earlier markers are cleared.
                        if (isTileInRange)
                            tile.ShowRange(opponentId == i);
                        else
                            tile.HideRange();
                    }
                }
            }
        }

        void HideRangeTiles()
        {
            _sessionArena.HideRangeTiles();
        }

        void SetTileTrapped(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as TrapInstalledArgs;
            if (args != null)
            {
                int position = args.Position;
                // The trap is marked as the local player's or the opponent's depending on who
                // installed it.
                _sessionArena.SetBoardTileTrapped(position, args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }
        void RemoveTrapFromTile(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as TrapDisappearedArgs;
            if (args != null)
            {
                int position = args.Position;

                // A triggered trap explodes on its tile. A trap that leaves for any other reason
                // just vanishes.
                if (args.HasBeenTriggered)
                {
                    _sessionArena.MakeTrapFromBoardTileExplode(position);
                }
                else
                {
                    _sessionArena.MakeTrapVanishFromBoardTile(position);
                }
            }

            graphicEvent.OnEventDone();
        }
        #endregion

        #region Hand
        void HideHUDForAttack(GraphicEvent graphicEvent)
        {
            // The tooltip, contextual rule text and profile widgets are hidden for every event,
            // whatever its args.
            ForceHideCardToolTip();
            _sessionHUD.HideContextualRuleText();
            _sessionHUD.HideProfilesWidgets();

            var args = graphicEvent.Args as UIHitArgs;
            if(args != null)
            {
                // The selected card is released before the hand is hidden, so nothing stays
                // selected while the hand is away.
                if (_selectedCard != null)
                    UnSelectCard(_selectedCard);

                _sessionHUD.HideHud();
                // Only UIHitArgs reach this point. The event is handed to the hand-hiding
                // animation, which leaves completion to it. Other args complete the event at once.
                _sessionCards.HideHandCards(graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Brings back the HUD and hand that HideHUDForAttack hid. It completes at once and does
        /// not wait for either to reappear.
        /// </summary>
        void RedisplayHUD(GraphicEvent graphicEvent)
        {
            _sessionHUD.DisplayBackHud();
            _sessionCards.DisplayHandCardsBack();

            graphicEvent.OnEventDone();
        }
        #endregion

        #region Animations
        void DiplayAttackedPlayerZone(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIHitArgs;
            if (args != null)
            {
                // The attacked zone is shown on the side of the event's actor: the local player's
                // side when that actor is _owner.
                _sessionHUD.DisplayAttackedZone(args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }
        void UndiplayAttackedPlayerZone(GraphicEvent graphicEvent)
        {
            // Unlike the display handler, this one does not check the args type and reads only the
            // actor from the base Args.
            _sessionHUD.UndisplayAttackedZone(graphicEvent.Args.EventActor == _owner);
            graphicEvent.OnEventDone();
        }


        void AnimateFightPanel(GraphicEvent graphicEvent)
        {
            LaunchSoundedAnimation(_sessionArena.FightPanel, "FightPanel", GameSound.GameSessionFightPanel,
                graphicEvent);
        }


        void LaunchBeginTurnAnimation(GraphicEvent graphicEvent)
        {
            // An inactive turn panel is skipped and the event completed, so the animation
            // coroutine, which would activate the object, is never started for it.
            if (!_sessionArena.PlayerTurnPanel.activeSelf)
            {
                graphicEvent.OnEventDone();
                return;
            }
 
            // change text to Your Turn / Opponent Turn
            _sessionArena.PlayerTurnPanel.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = graphicEvent.Args.EventActor == _owner ?
                Strings.Get(StringID.INGAME_DESC_YOUR_TURN) : Strings.Get(StringID.INGAME_BTN_OPPONENT_TURN);

            LaunchSoundedAnimation(_sessionArena.PlayerTurnPanel, "TurnPanel", GameSound.GameSessionTurnPanel, graphicEvent);
        }

        /// <summary>
        /// A disabled Animation component gets no sound and no animation, and the event completes
        /// at once. Otherwise the coroutine completes the event when the clip stops.
        /// </summary>
        void LaunchSoundedAnimation(GameObject animatedObject, string animationName, GameSound soundIdx, GraphicEvent graphicEvent)
        {
            var animationComp = animatedObject.GetComponent<Animation>();
            if (animationComp.enabled)
            {
                // play sound
                SoundManager.Instance.PlaySound(soundIdx);
                // play animation
                StartCoroutine(LaunchQueuedAnimation(animatedObject, animationName, graphicEvent));
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }      

        IEnumerator LaunchQueuedAnimation(GameObject animatedObject, string animationName, GraphicEvent graphicEvent)
        {
            // The object is activated before playing, because an inactive GameObject's Animation
            // cannot play.
            var animationComp = animatedObject.GetComponent<Animation>();
            if (!animatedObject.activeSelf)
            {
                animatedObject.SetActive(true);
            }

            // A null or empty name plays the component's default clip.
            if (!string.IsNullOrEmpty(animationName))
                animationComp.Play(animationName);
            else
                animationComp.Play();

            // Polls once per frame, since yield return null resumes next frame, until the named
            // clip stops. Only then is the event completed, which keeps later graphic events
            // waiting for the animation.
            while (animationComp.IsPlaying(animationName))
                yield return null;

            graphicEvent.OnEventDone();
        }

        void PlayWoundPileAnimation(GraphicEvent graphicEvent)
        {
            // The wound pile animation only starts here, and the event completes without waiting
            // for it.
            _sessionHUD.PlayWoundPileAnimation();
            graphicEvent.OnEventDone();
        }

        #endregion

        /// <summary>
        /// Stops a pending long-press coroutine before hiding tooltips. Otherwise that coroutine
        /// could show a tooltip after it has been hidden. The field is nulled, so a later call does
        /// not stop it twice.
        /// </summary>
        void ForceHideCardToolTip()
        {
            if (_currentCardLongPressCoroutine != null)
            {
                StopCoroutine(_currentCardLongPressCoroutine);
                _currentCardLongPressCoroutine = null;
            }

            _sessionHUD.HideToolTips();
        }

        #region Rabbids
        void UpdateRabbidAnimation(GraphicEvent graphicEvent)
        {
            // Only stance cards change the idle animation, and only through CardPlayedArgs or
            // CardRemovedFromBoardArgs. Every other case just completes the event.
            var args = graphicEvent.Args as CardEventArgs;
            if(args != null)
            {
                Card playedCard = args.Card;
                if(playedCard.CardInfo.Type == CardType.Stance)
                {
                    if(args is CardPlayedArgs)
                    {
                        // Face-down stance cards never changed the idle animation when played, so
                        // removing them does not reset it either. Only a card that left face up
                        // returns the rabbid to idle index 0.
                        if(!playedCard.FaceDown)
                            ChangeIdleAnimation(playedCard.OwnerPlayer, playedCard.CardInfo.AnimIndex);
                    }
                    else if(args is CardRemovedFromBoardArgs)
                    {
                        var cardRemovedFromBoardArgs = args as CardRemovedFromBoardArgs;
                        if(!cardRemovedFromBoardArgs.WasFaceDownBeforeLeaving)
                            ChangeIdleAnimation(playedCard.OwnerPlayer, 0);
                    }
                }
            }

            graphicEvent.OnEventDone();
        }

        void ChangeIdleAnimation(ActorType player, int animIndex)
        {
            // The stance-change sound plays at the rabbid's position before the new idle animation
            // starts.
            RabbidCharacter rabbid = GetRabbid(player);

            // play the throw animation sfx
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsStanceChanged, rabbid.gameObject);

            rabbid.PlaySpecificIdleAnimation(animIndex);
        }
        void LaunchSummoningAnimation(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardPlayedArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.Card.OwnerPlayer);
                // The card's owner performs the play animation, with a separate variant for trap
                // cards. The event is passed on, and completion is left to the rabbid.
                rabbid.PlayCardPlayedAnimation(args.Card.IsTrap, graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        void UpdateRabbidWeapon(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardEventArgs;
            if (args != null)
            {
                Card playedCard = args.Card;
                // This mirrors UpdateRabbidAnimation for weapon cards: a face-up play attaches the
                // weapon model, and a removal of a card that was face up detaches it.
                if (playedCard.CardInfo.Type == CardType.Weapon)
                {
                    if (args is CardPlayedArgs)
                    {
                        if (!playedCard.FaceDown)
                            ChangeWeapon(playedCard.OwnerPlayer, playedCard.CardInfo);
                    }
                    else if (args is CardRemovedFromBoardArgs)
                    {
                        var cardRemovedFromBoardArgs = args as CardRemovedFromBoardArgs;
                        if (!cardRemovedFromBoardArgs.WasFaceDownBeforeLeaving)
                            RemoveWeapon(playedCard.OwnerPlayer);
                    }
                }
            }

            graphicEvent.OnEventDone();
        }
        /// <summary>
        /// A null cardInfo skips loading, and a missing prefab is logged. Both cases end in
        /// DetachWeapon, so the rabbid never keeps an old weapon model when no new one is
        /// available.
        /// </summary>
        void ChangeWeapon(ActorType player, CardHolder cardInfo)
        {
            RabbidCharacter rabbid = GetRabbid(player);
            GameObject weaponPrefab = null;
            if (cardInfo != null)
            {
                weaponPrefab = AssetLoadingUtilities.LoadWeaponPrefab(cardInfo.Class, cardInfo.DatabaseId);
                if (weaponPrefab == null)
                    Debug.LogFormat("No weapon prefab found for card {0} of {1} asset bundle",
                        cardInfo.Name, cardInfo.Class.ToString());
            }


            if (weaponPrefab != null)
            {
                rabbid.AttachWeapon(weaponPrefab);
            }
            else
            {
                rabbid.DetachWeapon();
            }
        }

        void RemoveWeapon(ActorType player)
        {
            // Passing null reuses ChangeWeapon's detach branch.
            ChangeWeapon(player, null);
        }

        void EnableRabbidDragAndDrop(GraphicEvent graphicEvent)
        {
            RabbidCharacter owner = GetRabbid(_owner);
            // Drag and drop applies to the local player's rabbid alone. It is enabled only when
            // the event belongs to _owner and it is _owner's turn. Any other event disables it.
            owner.EnableInputInteractions(graphicEvent.Args.EventActor == _owner &&
                IsPlaying(_owner));
            graphicEvent.OnEventDone();
        }

        void LaunchRabbidMove(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterMovedArgs;
            if(args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);

                // If the rabbid is already on the destination tile, no move is started and the
                // event completes at once. Otherwise the move receives the event and completion is
                // left to it.
                if (rabbid.CurrentPosition != args.Destination)
                {
                    var destinationTile = _sessionArena.BoardTiles[args.Destination];
                    rabbid.Move(graphicEvent, destinationTile.transform.position);

                    // CurrentPosition is updated as soon as the move starts, not when it ends.
                    // LaunchRabbidMoveFX compares against this value, so its effect plays only if
                    // it runs before this handler.
                    rabbid.CurrentPosition = args.Destination;
                }
                else
                    graphicEvent.OnEventDone();
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        void NotifyRabbidDepartureFromTile(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterMovedArgs;
            if (args != null)
            {
                // Tile exit and entry are reported with the old and new positions from the same
                // CharacterMovedArgs. The bool tells the arena whether the local player moved.
                _sessionArena.OnPlayerExitTile(args.InitialPosition, args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }

        void NotifyRabbidArrivalOnTile(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterMovedArgs;
            if(args != null)
            {
                _sessionArena.OnPlayerEnterTile(args.Destination, args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }

        void LaunchRabbidMoveFX(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterMovedArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                
                // The move effect appears only for a real change of tile, with Destination
                // differing from CurrentPosition. Once LaunchRabbidMove has set the new position,
                // this check fails.
                if (args.Destination != rabbid.CurrentPosition)
                {
                    rabbid.LaunchMoveFx();
                }
            }

            graphicEvent.OnEventDone();
        }

        void TeleportRabbid(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterTeleportedArgs;
            if(args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                
                // Destination indexes BoardTiles directly, so it must be a valid tile index. The
                // rabbid jumps to that tile's world position, and CurrentPosition is updated at
                // the same time.
                var destinationTile = _sessionArena.BoardTiles[args.Destination];
                rabbid.Teleport(destinationTile.transform.position);

                rabbid.CurrentPosition = args.Destination;
            }

            graphicEvent.OnEventDone();
        }

        void LaunchRabbidTeleportFX(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterTeleportedArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                // The teleport effect receives the event and is left to complete it. Mismatched
                // args complete it here.
                rabbid.LaunchTeleportFx(graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        void ActivateRabbidGuard(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as GuardModifiedArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                // Only Activated turns the guard effect and guard animation on. Broken and any
                // other change type turn both off.
                rabbid.ActivateGuardFx(args.ChangeType == GuardChangeType.Activated);
                rabbid.SetInGuardAnimation(args.ChangeType == GuardChangeType.Activated);

                // Activated and Broken each have a sound. Other change types switch the visuals
                // off silently.
                if(args.ChangeType == GuardChangeType.Activated)
                {
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsStateGuard, rabbid.gameObject);
                }
                else if(args.ChangeType == GuardChangeType.Broken)
                {
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsStateGuardLost, rabbid.gameObject);
                }

                // The profile widget follows the same Activated check, on the side of the event's
                // actor.
                _sessionHUD.SetProfileWidgetInGuard(args.ChangeType == GuardChangeType.Activated,
                    args.EventActor == _owner);
            }

            graphicEvent.OnEventDone();
        }

        void ActivateRabbid(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIActivateCharacterEventArgs;
            if (args != null)
            {
                RabbidCharacter rabbid = GetRabbid(args.EventActor);

                // The rabbid's renderers are shown or hidden according to RabbidActiveState. Other
                // args leave the rabbid unchanged.
                rabbid.ActivateRenderers(args.RabbidActiveState);
            }

            graphicEvent.OnEventDone();
        }

        void MarkRabbidAsDead(GraphicEvent graphicEvent)
        {
            // Marks the rabbid as dead and completes at once, with no args type check.
            RabbidCharacter rabbid = GetRabbid(graphicEvent.Args.EventActor);
            rabbid.MarkAsDead();
            graphicEvent.OnEventDone();
        }

        void PlayPushBackSfx(GraphicEvent graphicEvent)
        {
            // The push-back sound is not tied to a position. The event completes without waiting
            // for it.
            SoundManager.Instance.PlaySound(GameSound.GameSessionPushBack);
            graphicEvent.OnEventDone();
        }
        
        void LaunchRabbidRotate(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CharacterRotatedArgs;
            if(args != null)
            {
                // The rotation receives the event and is left to complete it.
                RabbidCharacter rabbid = GetRabbid(args.EventActor);
                rabbid.Rotate(graphicEvent);
            }
        }

        void PlayStatusOnCharacter(GraphicEvent graphicEvent)
        {
            // This is a direct cast, so args of another type throw InvalidCastException rather
            // than being skipped.
            var args = (StatusChangedArgs)graphicEvent.Args;
            RabbidCharacter rabbid = GetRabbid(args.EventActor);
            // Existing status effects are stopped first, so at most the new status's effect is
            // playing. CharacterStatus.None only clears them, but the status animation is still
            // told None.
            rabbid.StopStatusFxs();

            if (args.NewStatus != CharacterStatus.None)
            {
                rabbid.PlayStatusFx(args.NewStatus);
            }

            rabbid.PlayStatusAnimation(args.NewStatus);

            graphicEvent.OnEventDone();
        }
        #endregion


        #region Fury
        void CheckIfFuryIsUnlocked(GraphicEvent graphicEvent)
        {
            ActorType actorType = graphicEvent.Args.EventActor;

            // Missing or invalid args log a warning and treat fury as not unleashable, which turns
            // the actor's fury button off.
            var args = graphicEvent.Args as UIFuryArgs;
            bool isFuryUnlockable = false;
            if (args != null)
            {
                isFuryUnlockable = args.FuryUnleashable;
            }
            else
            {
                Debug.LogWarning("CheckFury - Invalid args!");
            }

            ActivateFuryButton(actorType, isFuryUnlockable);

            // The ready sound and the storytelling notification happen only when fury becomes
            // unleashable.
            if (isFuryUnlockable)
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionFuryReady);
                
                // notify the story telling manager
                AnimationEventsHandler.OnFuryUnlocked(graphicEvent);
            }

            graphicEvent.OnEventDone();
        }

        void DisablePlayerFuryInteraction(GraphicEvent graphicEvent)
        {
            EnablePlayerFuryInteraction(false);
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Turns off the actor's button and also disables the local player's fury input, whichever
        /// player the event is for.
        /// </summary>
        void DeactivateFuryButton(GraphicEvent graphicEvent)
        {
            ActorType player = graphicEvent.Args.EventActor;
            ActivateFuryButton(player, false);
            EnablePlayerFuryInteraction(false);

            graphicEvent.OnEventDone();
        }

        void FuryAnimationEnded(GraphicEvent graphicEvent) {
            // The storytelling handler is told the fury animation ended, and the event completes
            // right after.
            AnimationEventsHandler.OnFuryAnimationEnded(graphicEvent);
            graphicEvent.OnEventDone();
        }

        void ActivateFuryButton(ActorType player, bool on)
        {
            // The button lights on either side. Pressing it is enabled only on the local player's
            // button during their turn. Turning a button off does not disable input here.
            _sessionHUD.ActivateFuryButton(player == _owner, on);

            if (on && player == _owner && IsPlaying(_owner))
                EnablePlayerFuryInteraction(true);
        }

        void EnablePlayerFuryInteraction(bool on)
        {
            _sessionHUD.EnablePlayerFuryInteraction(on);
        }

        /// <summary>
        /// The fury lights of both sides are synced with their slots first, then both buttons are
        /// turned off. true is the local player's side, false the opponent's.
        /// </summary>
        void ResetFuryButtons()
        {
            _sessionHUD.SyncPlayerFuryLightsWithSlots();
            _sessionHUD.SyncOpponentFuryLightsWithSlots();

            _sessionHUD.ActivateFuryButton(true, false);
            _sessionHUD.ActivateFuryButton(false, false);
        }

        void PlayFuryInsert(GraphicEvent graphicEvent)
        {
            ActorType actorType = graphicEvent.Args.EventActor;
            // A character facing right gets the left-to-right insert. Every other orientation gets
            // the right-to-left one.
            FuryAnimation anim = _gameSession.GetCharacterOrientation(actorType) == Direction.Right ? _sessionHUD.Fury.LeftToRightFuryInsert
            : _sessionHUD.Fury.RightToLeftFuryInsert;

            // Get information about player's character
            CharacterClassType classType = _gameSession.GetCharacterClass(actorType);
            // The insert is set up for the actor's class and fury card index. It receives the
            // event, and completion is left to it.
            anim.SetClassAndFury(classType, _gameSession.GetAssociatedFuryCardIndex(actorType));
            anim.PlayAnimation(graphicEvent);
        }

        void PlayFuryCycleFx(GraphicEvent graphicEvent)
        {
            // This is a direct cast, so args that are not CardCycledFromSlotArgs throw.
            var args = (CardCycledFromSlotArgs)graphicEvent.Args;

            // The effect spawns at the cycled slot on the actor's side of the HUD, offset by 10
            // units down and 10 units along negative z.
            Vector3 spawnPoint = _sessionHUD.Slots.GetGraphicSlot(args.EventActor == _owner,  args.Slot.Type).transform.position 
                + new Vector3(0, -10, -10);

            _fxManager.LaunchFyuryCycleFx(spawnPoint, graphicEvent);
        }
        #endregion Fury

        #region Projectiles
        void LaunchProjectileEmissionFx(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIHitArgs;
            if(args != null)
            {
                // The rabbid opposite EventActor is the one at whose weapon helper the emission
                // effect appears.
                RabbidCharacter enemyTarget = GetRabbid(GameTools.GetOtherPlayer(args.EventActor));

                AutonomousFx emissionFx = AssetLoadingUtilities.LoadEmissionFxPrefab(args.DamageType);
                if (emissionFx != null)
                {
                    // The effect is turned 180 degrees about Y when that rabbid does not face
                    // right, so it points the way the rabbid faces. The event completes without
                    // waiting for the effect.
                    var currentEmissionFx = (AutonomousFx)Instantiate(emissionFx, enemyTarget.WeaponHelper.position,
                        Quaternion.Euler(new Vector3(0.0f, enemyTarget.ToRight ? 0 : 180f, 0.0f)));

                    currentEmissionFx.PlayFx();
                }
            }

            graphicEvent.OnEventDone();
        }

        void LaunchProjectile(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as UIHitArgs;
            if (args != null)
            {
                RabbidCharacter player = GetRabbid(args.EventActor);
                RabbidCharacter enemyTarget = GetRabbid(GameTools.GetOtherPlayer(args.EventActor));

                // The projectile is loaded by damage type. A type with no prefab is logged and
                // completes the event, so the queue does not stall.
                Projectile projectileFx = AssetLoadingUtilities.LoadProjectileFxPrefab(args.DamageType);
                
                if(projectileFx != null)
                {
                    // It starts at the weapon helper of the rabbid opposite EventActor and flies
                    // to EventActor's head helper. The projectile receives the event and is left
                    // to complete it.
                    var projectile = (Projectile)Instantiate(projectileFx, enemyTarget.WeaponHelper.position, Quaternion.identity);
                    projectile.Launch(player.HeadHelper.position, graphicEvent);
                }
                else
                {
                    Debug.LogErrorFormat("LaunchProjectile - {0} is not handled", args.DamageType.ToString());
                    graphicEvent.OnEventDone();
                }
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        #endregion

        #region Cycle
        void DisplaySlotCycleTrail(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardCycledFromSlotArgs;
            if(args != null)
            {
                // Check the actor
                Trail trailPrefab = null;

                // Each slot type has one trail for the local player and one for the opponent. An
                // unknown type logs a warning and leaves trailPrefab null, and the null is still
                // passed on.
                switch (args.Slot.Type)
                {
                    case SlotType.Weapon:
                        trailPrefab = args.EventActor == _owner ? _graphicDataBank.TrailGameObjects.PlayerWeaponCycledTrail :
                            _graphicDataBank.TrailGameObjects.OpponentWeaponCycledTrail;
                        break;
                    case SlotType.Stance:
                        trailPrefab = args.EventActor == _owner ? _graphicDataBank.TrailGameObjects.PlayerStanceCycledTrail :
                            _graphicDataBank.TrailGameObjects.OpponentStanceCycledTrail;
                        break;
                    case SlotType.Item:
                        trailPrefab = args.EventActor == _owner ? _graphicDataBank.TrailGameObjects.PlayerItemCycledTrail :
                            _graphicDataBank.TrailGameObjects.OpponentItemCycledTrail;
                        break;
                    default:
                        Debug.LogWarning("DisplaySlotCycleTrail - Unhandled slot type: " + args.Slot.Type.ToString());
                        break;
                }

                // The trail is placed under the front HUD and receives the event, so the FX
                // manager is left to complete it.
                _fxManager.StartTrailAnimation(trailPrefab, _sessionHUD.ScenesObjects.HudFront.transform, graphicEvent);
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        void DisplayHandCycleTrail(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardEventArgs;
            if(args != null)
            {
                // If the card is no longer found in the hand, no trail is drawn and the event
                // completes at once.
                var cardInHand = _sessionCards.FindHandCard(args.Card);

                if (cardInHand != null)
                {
                    // We need to convert the sprite position in world space to orthographic space
                    Vector3 screenPos = _sessionCards.MainCamera.WorldToScreenPoint(cardInHand.transform.position);
                    // WorldToScreenPoint keeps the distance from the main camera as z, and that
                    // value is reused as depth for the HUD camera. The trail therefore appears
                    // over the card's screen spot in the HUD's space.
                    screenPos = _sessionHUD.ScenesObjects.HudFrontCamera.ScreenToWorldPoint(screenPos);

                    // The trail is generated first and played as a separate step. PlayTrail
                    // receives the event, so completion is left to it.
                    var trailSpawned = _fxManager.GenerateTrail(_graphicDataBank.TrailGameObjects.PlayerHandCardCycledTrail,
                        _sessionHUD.ScenesObjects.HudFront.transform, screenPos);

                    _fxManager.PlayTrail(trailSpawned, graphicEvent);
                }
                else
                {
                    graphicEvent.OnEventDone();
                }
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }
        #endregion 
    }
}
