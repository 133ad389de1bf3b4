/*
 * Turns gameplay events (turn end, pushback, attacks, damage, guard, healing, cards, traps, stat
 * modifiers, empty draw pile) into ordered steps queued on _graphicEventManager, with the same
 * arguments or UI argument objects built here. Values such as attack flags, life, player distance
 * and pile counts are read from _gameSession when the handler runs and stored in those arguments.
 * Many handlers branch on whether EventActor is _owner or _opponent. The local player gets hand,
 * slot-trail and wound pile visuals. The opponent mostly gets counter updates and opponent-card
 * animations. Within a handler, the order of the QueueGraphicEvent calls is the order in which the
 * steps are queued.
 */
using System;
using System.Linq;
using Assets.Scripts.GraphicEvents;
using TouchScript.Hit;
using UnityEngine;
using Assets.Scripts.GameplayActions;
using UnityEngine.UI;
using TouchScript;

namespace Assets.Scripts.Mono.Session
{
    //UIManager class seems too big, but it respects the "Controller" part in MVC pattern.
    //Therefore it also respects the "Single Responsibility Principle" (SRP).
    //Its role is to react to events from the Model and order the UI to display associated animations.
    public partial class UIManager : MonoBehaviour
    {
        #region Player Turn
        
        //Player turn ended
        private void PlayerTurnEndedHandler(object sender, PlayerTurnEndedArgs args)
        {
            // Queued first, so every other end-of-turn step for either player comes after it in
            // the queue.
            _graphicEventManager.QueueGraphicEvent(StopPlayingActor, args);

            // Fury interaction is disabled only when the local player's turn ends; the opponent's
            // turn end skips this step.
            if (args.EventActor == _owner)
            {
                _graphicEventManager.QueueGraphicEvent(DisablePlayerFuryInteraction, args);
            }

            _graphicEventManager.QueueGraphicEvent(ResetPendingInputs, args);

            // _hasRanOutOfTime is a field set elsewhere. When it is true, the explosion and camera
            // shake go between the input reset and the two waits.
            if (_hasRanOutOfTime)
            {
                _graphicEventManager.QueueGraphicEvent(PlayEndTurnExplosion, args);
                _graphicEventManager.QueueGraphicEvent(MakeCameraShake, args);
            }

            // The character and HUD waits are queued just before NotifyPlayerTurnEnded, so the
            // notification is always the last step queued by this handler.
            _graphicEventManager.QueueGraphicEvent(WaitForCharacters, args);
            _graphicEventManager.QueueGraphicEvent(WaitForHudAnimations, args);

            _graphicEventManager.QueueGraphicEvent(NotifyPlayerTurnEnded, args);
        }
        
        #endregion

        #region Player Actions

        #region Movements

        //Pushback
        private void CharacterPushbackedHandler(object sender, CharacterPushbackedArgs e)
        {
            // TreatPushBack queues the movement visuals. The log entry is also routed through
            // LogWithGraphicEvents, with a message built from InitialPosition and Destination.
            TreatPushBack(e);
            LogWithGraphicEvents(string.Format("Pushbacked from {0} to {1}", e.InitialPosition, e.Destination), e.EventActor);
        }
        #endregion

        //Attack started
        private void AttackStartedHandler(object sender, AttackStartedArgs args)
        {
            // Only a notification step is queued; the attack visuals come from the hit and damage
            // handlers.
            _graphicEventManager.QueueGraphicEvent(NotifyAttackStarted, args);
        }

        //Attack ended
        private void AttackEndedHandler(object sender, AttackEndedArgs args)
        {
            // Mirrors AttackStartedHandler: one notification step, queued after whatever steps the
            // earlier events added.
            _graphicEventManager.QueueGraphicEvent(NotifyAttackEnded, args);
        }

        #region Damages

        //Hit received
        private void HitReceivedHandler(object sender, HitReceivedArgs args)
        {
            // The UIPlayerInfo is taken for the player other than EventActor. Its
            // CanPerformAttackHigh result, given InitialDamage and VisualDamageType, becomes
            // HighDamages.
            UIPlayerInfo targetedPlayerInfo = GetPlayerInfo(GameTools.GetOtherPlayer(args.EventActor));
            // The same UIHitArgs instance is shared by every step this handler queues, so all of
            // them see one set of flags, damage and distance.
            UIHitArgs uiHitArgs = new UIHitArgs(args.EventActor)
            {
                Flags = _gameSession.CurrentAttackFlags,
                DamageType = args.VisualDamageType,
                Damages = args.InitialDamage,
                HighDamages = targetedPlayerInfo.CanPerformAttackHigh(args.InitialDamage, args.VisualDamageType),
                DistanceBetweenCharacters = _gameSession.GetDistanceBetweenPlayers()
            };

            // When ShouldPerformCameraZoom accepts the args, HUD hiding, zoom and zone display are
            // queued before the attack start animation. Otherwise the animation is the first step.
            if (ShouldPerformCameraZoom(uiHitArgs))
            {
                _graphicEventManager.QueueGraphicEvent(HideHUDForAttack, uiHitArgs);
                _graphicEventManager.QueueGraphicEvent(PlayCameraZoom, uiHitArgs);
                _graphicEventManager.QueueGraphicEvent(DiplayAttackedPlayerZone, uiHitArgs);
            }

            _graphicEventManager.QueueGraphicEvent(PlayAttackStartAnimation, uiHitArgs);

            // When ArePlayersInContact is false, projectile emission and the projectile are queued
            // between the attack start animation and the hit FX.
            if (!uiHitArgs.ArePlayersInContact)
            {
                _graphicEventManager.QueueGraphicEvent(LaunchProjectileEmissionFx, uiHitArgs);
                _graphicEventManager.QueueGraphicEvent(LaunchProjectile, uiHitArgs);
            }

            // The guard state is read now, while the handler runs. The hit FX is skipped while
            // EventActor's guard is activated.
            if (!_gameSession.IsCharacterGuardActivated(args.EventActor))
            {
                _graphicEventManager.QueueGraphicEvent(LaunchHitFx, uiHitArgs);
            }
        }
        
        //Character damaged
        private void CharacterDamagedHandler(object sender, CharacterDamagedArgs args)
        {
            // Built like the UIHitArgs in HitReceivedHandler, but from DamageAmount. It adds
            // RemainingHealth, read from the session now, and HasBlocked set to false.
            UIPlayerInfo targetedPlayerInfo = GetPlayerInfo(GameTools.GetOtherPlayer(args.EventActor));
            UIDamageArgs uiDamageArgs = new UIDamageArgs(args.EventActor)
            {
                Flags = _gameSession.CurrentAttackFlags,
                DamageType = args.VisualDamageType,
                Damages = args.DamageAmount,
                HighDamages = targetedPlayerInfo.CanPerformAttackHigh(args.DamageAmount, args.VisualDamageType),
                RemainingHealth = _gameSession.GetCharacterLife(args.EventActor),
                HasBlocked = false,
                DistanceBetweenCharacters = _gameSession.GetDistanceBetweenPlayers()
            };

            // CombatDamage plays the hit animation. Any other damage type plays hit FX plus SFX
            // instead. The SFX step receives the raw CharacterDamagedArgs rather than the UI args.
            if (args.DamageType == DamageType.CombatDamage)
            {
                _graphicEventManager.QueueGraphicEvent(PlayHitAnimation, uiDamageArgs);
            }
            else
            {
                _graphicEventManager.QueueGraphicEvent(LaunchHitFx, uiDamageArgs);
                _graphicEventManager.QueueGraphicEvent(LaunchHitSfx, args);
            }

            // Only an exact RemainingHealth of 0 queues the death marking.
            if (uiDamageArgs.RemainingHealth == 0)
            {
                _graphicEventManager.QueueGraphicEvent(MarkRabbidAsDead, args);
            }

            // The life icon shows the negated damage. For example, Damages 12 shows -12, while
            // healing passes a positive Amount.
            _graphicEventManager.QueueGraphicEvent(ShowStatIconFx, new UIStatsFxArgs(args.EventActor, ERabbidStatFx.Life, -uiDamageArgs.Damages));
            _graphicEventManager.QueueGraphicEvent(SetHealth, uiDamageArgs);

            // Camera shake here depends only on HighDamages, which comes from CanPerformAttackHigh
            // on the other player's info.
            if (uiDamageArgs.HighDamages)
            {
                _graphicEventManager.QueueGraphicEvent(MakeCameraShake, args);
            }

            // The damage path and the avoided-damage path both end with this call, after their
            // other steps are queued.
            TreatAttackHighEndAnims(uiDamageArgs);
        }

        //Damage blocked
        private void DamageBlockedHandler(object sender, DamageBlockedArgs args)
        {
            // Blocked and absorbed damage share one path, so both produce identical visuals.
            DamageAvoided(args);
        }

        //Damage absorbed
        private void DamageAbsorbedHandler(object sender, DamageAbsorbedArgs args)
        {
            // Same as DamageBlockedHandler: only EventActor and the session state matter to
            // DamageAvoided.
            DamageAvoided(args);
        }

        //Treats damage avoidance (Block or Absorb)
        private void DamageAvoided(GameplayEventArgs args)
        {
            // Damages is 0, HighDamages is false and HasBlocked is true. DamageType is not set,
            // unlike in the damaged and hit handlers.
            UIDamageArgs uiDamageArgs = new UIDamageArgs(args.EventActor)
            {
                Flags = _gameSession.CurrentAttackFlags,
                Damages = 0,
                HighDamages = false,
                RemainingHealth = _gameSession.GetCharacterLife(args.EventActor),
                HasBlocked = true,
                DistanceBetweenCharacters = _gameSession.GetDistanceBetweenPlayers()
            };

            // Only the hit animation is queued. Compared with CharacterDamagedHandler, there is no
            // FX, stat icon, health update, death check or camera shake.
            _graphicEventManager.QueueGraphicEvent(PlayHitAnimation, uiDamageArgs);

            TreatAttackHighEndAnims(uiDamageArgs);
        }

        //Guard changed
        private void GuardModifiedHandler(object sender, GuardModifiedArgs args)
        {
            // The guard step is queued for every change type, before the switch picks any extra
            // step.
            _graphicEventManager.QueueGraphicEvent(ActivateRabbidGuard, args);

            switch (args.ChangeType)
            {
                case GuardChangeType.Activated:
                    break;
                case GuardChangeType.Broken:
                    // A broken guard adds a shield-type, high-damage hit FX. Only DamageType and
                    // HighDamages are set on these args.
                    UIHitArgs brokenShieldArgs = new UIHitArgs(args.EventActor)
                    {
                        DamageType = VisualDamageType.Shield,
                        HighDamages = true
                    };

                    _graphicEventManager.QueueGraphicEvent(LaunchHitFx, brokenShieldArgs);
                    break;
                case GuardChangeType.Lost:
                    break;
                // Unknown change types log a warning and queue nothing beyond the guard step.
                default:
                    Debug.LogWarningFormat("The Guard Modified Type {0} is not managed!", args.ChangeType.ToString());
                    break;
            }
        }

        //Character healed
        private void CharacterHealedHandler(object sender, CharacterHealedArgs args)
        {
            // The same statsFxArgs feeds both the icon FX and the gain-stat FX, with the positive
            // heal amount.
            UIStatsFxArgs statsFxArgs = new UIStatsFxArgs(args.EventActor, ERabbidStatFx.Life, args.Amount);
            _graphicEventManager.QueueGraphicEvent(ShowStatIconFx, statsFxArgs);

            _graphicEventManager.QueueGraphicEvent(PlayHealAnimation, args);
            _graphicEventManager.QueueGraphicEvent(PlayRabbidGainStatFx, statsFxArgs);

            // SetHealth receives the raw CharacterHealedArgs here, whereas the damage handler
            // passes UIDamageArgs.
            _graphicEventManager.QueueGraphicEvent(SetHealth, args);
        }
        #endregion
        
        #endregion

        #region Board Actions
        
        #region Cards

        //Card discarded
        private void CardDiscardedHandler(object sender, CardDiscardedArgs cardDiscardedArgs)
        {
            // Pile discards branch on owner and pile type. All other discards go to the slot/wound
            // pile branch below.
            if (cardDiscardedArgs is CardDiscardedFromPileArgs)
            {
                CardPileType cardPileType = ((CardDiscardedFromPileArgs) cardDiscardedArgs).Pile;

                // For the local player, a hand discard queues show, discard, trail and remove in
                // that order. A discard from any other pile only adds the card to the wound pile.
                if (cardDiscardedArgs.EventActor == _owner)
                {
                    if (cardPileType == CardPileType.Hand)
                    {
                        _graphicEventManager.QueueGraphicEvent(ShowDiscardedHandCard, cardDiscardedArgs);
                        _graphicEventManager.QueueGraphicEvent(DiscardHandCard, cardDiscardedArgs);
                        _graphicEventManager.QueueGraphicEvent(PlayCardPlayedTrail, cardDiscardedArgs);
                        _graphicEventManager.QueueGraphicEvent(RemoveHandCard, cardDiscardedArgs);
                    }
                    else
                    {
                        _graphicEventManager.QueueGraphicEvent(AddDiscardedCardToWoundPile, cardDiscardedArgs);
                    }
                }
                else
                {
                    // For the opponent, only hand discards queue visuals. The counter uses the
                    // opponent's hand size as read from the session now.
                    if (cardPileType == CardPileType.Hand)
                    {
                        int handCounter = _gameSession.GetHand(_opponent).Count();
                        _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(_opponent, CardPileType.Hand, handCounter));
                        _graphicEventManager.QueueGraphicEvent(LaunchAnimateOpponentCard, new UICardArgs(_opponent, cardDiscardedArgs.Card));
                        _graphicEventManager.QueueGraphicEvent(LaunchOpponentCardDiscardedFx, cardDiscardedArgs);
                        _graphicEventManager.QueueGraphicEvent(ResetOpponentCard, cardDiscardedArgs);
                    }
                }
            }
            else
            {
                // Slot discards remove the slot card and resync fury lights for both players. The
                // trail is added only for the local player.
                if (cardDiscardedArgs is CardDiscardedFromSlotArgs)
                {
                    _graphicEventManager.QueueGraphicEvent(RemoveSlotCard, cardDiscardedArgs);
                    if (cardDiscardedArgs.EventActor == _owner)
                    {
                        _graphicEventManager.QueueGraphicEvent(PlaySlotCardDiscardedTrail, cardDiscardedArgs);
                    }
                    _graphicEventManager.QueueGraphicEvent(SyncFuryLightsWithSlots, cardDiscardedArgs);
                }

                // For the local player, every non-pile discard, from a slot or not, also adds the
                // card to the wound pile.
                if (cardDiscardedArgs.EventActor == _owner)
                {
                    _graphicEventManager.QueueGraphicEvent(AddDiscardedCardToWoundPile, cardDiscardedArgs);
                }
            }
            
            // Every local-player discard, whatever its source, ends with the wound pile animation
            // and shine.
            if (cardDiscardedArgs.EventActor == _owner)
            {
                _graphicEventManager.QueueGraphicEvent(PlayWoundPileAnimation, cardDiscardedArgs);
                _graphicEventManager.QueueGraphicEvent(DisplayWoundPileShineFx, cardDiscardedArgs);
            }
        }

        //Card drawn
        private void CardDrawnHandler(object sender, CardDrawnArgs e)
        {
            // Draws from the draw pile update that actor's draw pile counter for both players. The
            // trail and new hand card are added only for the local player.
            if (e.Source == CardPileType.DrawPile)
            {
                int drawPileCounter = _gameSession.GetDrawPile(e.EventActor).Count();
                _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(e.EventActor, CardPileType.DrawPile, drawPileCounter));

                if (e.EventActor == _owner)
                {
                    _graphicEventManager.QueueGraphicEvent(PlayDrawTrail, e);
                    _graphicEventManager.QueueGraphicEvent(InitializeHandCard, e);
                }
            }
            else if (e.Source == CardPileType.WoundPile)
            {
                // Wound pile draws queue only the hand card, for the local player. There is no
                // trail and no counter update.
                if (e.EventActor == _owner)
                {
                    _graphicEventManager.QueueGraphicEvent(InitializeHandCard, e);
                }
            }

            // The opponent's hand counter is refreshed for any draw source, after the
            // source-specific steps.
            if (e.EventActor == _opponent)
            {
                int handCounter = _gameSession.GetHand(_opponent).Count();
                _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(_opponent, CardPileType.Hand, handCounter));
            }
        }

        //Card drawn Mulligan
        private void CardMulliganDrawnHandler(object sender, CardDrawnArgs e)
        {
            // Mulligan redraws are shown only for the local player; opponent events queue nothing.
            if (e.EventActor == _owner)
            {
                DrawForMulliganReroll(e);
            }
        }

        //Card played
        private void CardPlayedHandler(object sender, CardPlayedArgs e)
        {
            // uiCardArgs is built from this Clone result, while most other queued steps receive e
            // and its Card directly.
            Card card = (Card) e.Card.Clone();

            // With no slot, plain UICardArgs are used. With a slot, UISlotCardArgs also carry the
            // slot type for DisplaySlotCard.
            UICardArgs uiCardArgs = e.Slot == null ? new UICardArgs(e.EventActor, card) : new UISlotCardArgs(e.EventActor, card, e.Slot.Type);

            if (e.EventActor == _owner)
            {
                // The extra 4f argument is passed to QueueGraphicEvent as given.
                _graphicEventManager.QueueGraphicEvent(PlayCardShine, e, 4f);
                // Colorless cards played by the local player add a trail and a wound pile
                // animation before the hand card is removed.
                if (e.Card.CardType == CardType.Colorless)
                {
                    _graphicEventManager.QueueGraphicEvent(PlayCardPlayedTrail, e);
                    _graphicEventManager.QueueGraphicEvent(PlayWoundPileAnimation, e);
                }
                _graphicEventManager.QueueGraphicEvent(RemoveHandCard, e);
            }
            else
            {
                int handCounter = _gameSession.GetHand(_opponent).Count();
                _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(_opponent, CardPileType.Hand, handCounter));
                _graphicEventManager.QueueGraphicEvent(LaunchAnimateOpponentCard, uiCardArgs);
                // For opponent Colorless cards, a 2.5f delay is queued between the card animation
                // and the played FX.
                if (e.Card.CardType == CardType.Colorless)
                {
                    _graphicEventManager.QueueGraphicDelay(2.5f);
                }
                _graphicEventManager.QueueGraphicEvent(LaunchOpponentCardPlayedFx, e);
                _graphicEventManager.QueueGraphicEvent(ResetOpponentCard, e);
            }

            // Slot plays equip FX, show the slot card, then recompute activable states for
            // EventActor's slots.
            if (e.Slot != null)
            {
                _graphicEventManager.QueueGraphicEvent(LaunchEquipSlotFx, e);
                _graphicEventManager.QueueGraphicEvent(DisplaySlotCard, uiCardArgs);

                UISlotCardsArgs slotCardsArgs = ComputeUiSlotCardsArgs(e.EventActor);
                _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, slotCardsArgs);
            }
            
            // Unknown cards skip the stance animation update, and later the weapon update, because
            // their type cannot be shown.
            if (e.Card.CardType == CardType.Stance && !e.Card.IsUnknown)
            {
                _graphicEventManager.QueueGraphicEvent(UpdateRabbidAnimation, e);
            }

            // The summoning animation is queued for every played card, between the stance and
            // weapon updates.
            _graphicEventManager.QueueGraphicEvent(LaunchSummoningAnimation, e);

            if (e.Card.CardType == CardType.Weapon && !e.Card.IsUnknown)
            {
                _graphicEventManager.QueueGraphicEvent(UpdateRabbidWeapon, e);
            }

            // For slot plays, fury light sync and the fury unlock check come after the weapon
            // update. IsFuryUnleashable is read now.
            if (e.Slot != null)
            {
                _graphicEventManager.QueueGraphicEvent(SyncFuryLightWithSlot, e);
                _graphicEventManager.QueueGraphicEvent(CheckIfFuryIsUnlocked, new UIFuryArgs(e.EventActor, _gameSession.IsFuryUnleashable(e.EventActor)));
            }
            // The played-animation notification is always the last step queued for a card play.
            _graphicEventManager.QueueGraphicEvent(NotifyCardPlayedAnimationEnded, e);
        }

        //Card cycled
        private void CardCycledHandler(object sender, CardCycledArgs e)
        {
            // Slot cycles caused by fury unleashing play the fury cycle FX. Any other cause plays
            // the generic cycle effect. Both then remove the slot card and show the trail.
            if (e is CardCycledFromSlotArgs)
            {
                switch (e.CycleCause)
                {
                    case CardMoveCause.FuryUnleashed:
                        _graphicEventManager.QueueGraphicEvent(PlayFuryCycleFx, e);
                        break;
                    default:
                        _graphicEventManager.QueueGraphicEvent(LaunchCycledCardEffet, e);
                        break;
                }
                _graphicEventManager.QueueGraphicEvent(RemoveSlotCard, e);
                _graphicEventManager.QueueGraphicEvent(DisplaySlotCycleTrail, e);
            }
            else if (e is CardCycledFromPileArgs)
            {
                CardCycledFromPileArgs cardCycledFromPileArgs = ((CardCycledFromPileArgs)e);
                CardPileType cardPileType = cardCycledFromPileArgs.Pile;
                // Only hand cycles queue card visuals. Other piles fall through to the shared
                // counter update.
                switch (cardPileType)
                {
                    case CardPileType.Hand:
                        _graphicEventManager.QueueGraphicEvent(HideHandCardToDestroy, e);
                        _graphicEventManager.QueueGraphicEvent(DisplayHandCycleTrail, e);
                        _graphicEventManager.QueueGraphicEvent(RemoveHandCard, e);
                        break;
                    default:
                        break;
                }
            }

            // Every cycle, of any kind, refreshes EventActor's draw pile counter and resyncs fury
            // lights.
            int drawPileCounter = _gameSession.GetDrawPile(e.EventActor).Count();
            _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(e.EventActor, CardPileType.DrawPile, drawPileCounter));
            _graphicEventManager.QueueGraphicEvent(SyncFuryLightsWithSlots, e);
        }

        //Card Removed From Board
        private void CardRemovedFromBoardHandler(object sender, CardRemovedFromBoardArgs e)
        {
            // Only removals from a slot queue anything: status FX removal, rabbid animation and
            // weapon refresh, then a fury check.
            if (e.Slot != null)
            {
                _graphicEventManager.QueueGraphicEvent(RemoveCardStatusFx, e);
                _graphicEventManager.QueueGraphicEvent(UpdateRabbidAnimation, e);
                _graphicEventManager.QueueGraphicEvent(UpdateRabbidWeapon, e);
                _graphicEventManager.QueueGraphicEvent(CheckIfFuryIsUnlocked, new UIFuryArgs(e.EventActor, _gameSession.IsFuryUnleashable(e.EventActor)));
            }
        }

        //Card paid ability activated
        private void CardPaidAbilityActivatedHandler(object sender, CardPaidAbilityActivatedArgs e)
        {
            // The clone feeds UpdateUsedSlot and the log message; SimulateSlotTug receives e.
            Card card = (Card)e.Card.Clone();
            // For the opponent, a slot tug is queued first.
            if (e.EventActor == _opponent)
            {
                _graphicEventManager.QueueGraphicEvent(SimulateSlotTug, e);
            }
            _graphicEventManager.QueueGraphicEvent(UpdateSlotsActivableStates, ComputeUiSlotCardsArgs(e.EventActor));
            // The used-slot update is added only when IsPaidAbilityCard holds; activable states
            // are recomputed for every activation.
            if (e.Card.IsPaidAbilityCard())
            {
                _graphicEventManager.QueueGraphicEvent(UpdateUsedSlot, new UICardArgs(e.EventActor, card));
            }

            // The log message combines DatabaseId, card type and CardInfo.Name.
            LogWithGraphicEvents(string.Format("Card {0} activated ({1} - {2})", card.DatabaseId, card.CardType.ToString(), card.CardInfo.Name), e.EventActor);
        }

        //Card durability updated
        private void CardDurabilityUpdatedHandler(object sender, CardDurabilityUpdatedArgs args)
        {
            // Durability changes are shown by rebuilding the used slot from a clone of the card.
            _graphicEventManager.QueueGraphicEvent(UpdateUsedSlot, new UICardArgs(args.EventActor, (Card)args.Card.Clone()));
        }

        //Card fading updated
        private void CardFadingUpdatedHandler(object sender, CardFadingUpdatedArgs args)
        {
            // Fading changes use the same used-slot refresh as durability changes.
            _graphicEventManager.QueueGraphicEvent(UpdateUsedSlot, new UICardArgs(args.EventActor, (Card)args.Card.Clone()));
        }

        //Weapon modified
        private void WeaponModifiedHandler(object sender, WeaponModifiedArgs args)
        {
            // The weapon slot update receives the event args unchanged.
            _graphicEventManager.QueueGraphicEvent(UpdateWeaponSlot, args);
        }

        //Card effect triggered
        private void CardEffectTriggeredHandler(object sender, CardEffectTriggeredArgs args)
        {
            // The FX is queued before the log entry, and both go through the graphic queue.
            _graphicEventManager.QueueGraphicEvent(PlayCardEffectTriggeredFx, args);
            Card card = args.Card;
            LogWithGraphicEvents(string.Format("Card {0} triggered ({1} - {2})", card.DatabaseId, card.CardType.ToString(), card.CardInfo.Name), args.EventActor);
        }
        
        //Card healed
        private void CardHealedHandler(object sender, CardHealedArgs e)
        {
            // Only the local player sees the wound pile FX, heal trail and card removal.
            if (e.EventActor == _owner)
            {
                _graphicEventManager.QueueGraphicEvent(PlayWoundPileFX, e);
                _graphicEventManager.QueueGraphicEvent(PlayHealTrail, e);
                _graphicEventManager.QueueGraphicEvent(RemoveCardFromWoundPile, e);
            }

            // Healing a card refreshes EventActor's draw pile counter for both players.
            int drawPileCounter = _gameSession.GetDrawPile(e.EventActor).Count();
            _graphicEventManager.QueueGraphicEvent(UpdateCardsCounter, new UICardsInPileArgs(e.EventActor, CardPileType.DrawPile, drawPileCounter));
        }
        #endregion

        #region Weapons

        //Card Status changed
        private void CardStatusChangedHandler(object sender, CardStatusChangedArgs args)
        {
            // Every status change queues one status FX step with the raw args.
            _graphicEventManager.QueueGraphicEvent(LaunchCardStatusFx, args);
        }
        #endregion

        #region Traps

        //Placed Trap
        private void TrapInstalledHandler(object sender, TrapInstalledArgs args)
        {
            // The tile trap marker is queued for every installed trap.
            _graphicEventManager.QueueGraphicEvent(SetTileTrapped, args);
        }

        //Trap disappeared
        private void TrapDisappearedHandler(object sender, TrapDisappearedArgs args)
        {
            _graphicEventManager.QueueGraphicEvent(RemoveTrapFromTile, args);

            // Untriggered traps only leave their tile. Triggered ones also show and reveal the
            // trap card, wait 2.5f, then make the card disappear and reset it.
            if (args.HasBeenTriggered)
            {
                _graphicEventManager.QueueGraphicEvent(PlaySlotTrapTriggeredFx, args);
                _graphicEventManager.QueueGraphicEvent(DisplayTrapCard, args);
                _graphicEventManager.QueueGraphicEvent(RevealTrapCard, args);
                _graphicEventManager.QueueGraphicDelay(2.5f);
                _graphicEventManager.QueueGraphicEvent(LaunchTrapCardDisappear, args);
                _graphicEventManager.QueueGraphicEvent(ResetTrapCard, args);
            }
        }
        #endregion

        #region Modifiers
        //Modifier created
        private void StatModifierCreatedHandler(object sender, StatModifierCreatedArgs args)
        {
            // Only card cost modifiers change the UI, by refreshing the cost shown on hand cards.
            if (args.IsCardCostModifier)
            {
                _graphicEventManager.QueueGraphicEvent(UpdateHandCardsCost, args);
            }
        }

        //Modifier destroyed
        private void StatModifierDestroyedHandler(object sender, StatModifierDestroyedArgs args)
        {
            // Mirrors StatModifierCreatedHandler, so hand card costs are recomputed when a cost
            // modifier goes away.
            if (args.IsCardCostModifier)
            {
                _graphicEventManager.QueueGraphicEvent(UpdateHandCardsCost, args);
            }
        }
        #endregion

        #region Deck
        //Draw pile empty
        private void DrawPileEmptiedHandler(object sender, DrawPileEmptiedArgs args)
        {
            // The empty-deck tip is shown only to the local player.
            if (args.EventActor == _owner)
            {
                _graphicEventManager.QueueGraphicEvent(DisplayTipOnEmptyDeck, args);
            }
        }
        #endregion
        
        #endregion
    }
}
