using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    /// <summary>
    /// The server's zone: it knows every card of the player and decides every card move, then tells the clients
    /// (DrawSpecificCardCommand, MoveCardFromSlotCommand, GainKnowledgeCommand, NotifyPileEmptiedCommand).
    /// </summary>
    public class FullKnowledgeGameZone : GameZone
    {
        public FullKnowledgeGameZone(int giuid, ActorType owner, Character character, CardFactory cardFactory)
            : base(giuid, owner, character, cardFactory)
        {
        }

        #region Setup

        public override void OnGameStart()
        {
            InitializeDrawPileWithKnownCards();

            // tutorial decks are not shuffled: one copy of each card in turn, as the missions' scripts deal them
            if (!Menu.IsTutorialGame())
            {
                ShuffleDrawPile();
            }
            else
            {
                _drawPile = _drawPile.OrderBy(card => _drawPile.TakeWhile(other => other != card).Count(other => other.DatabaseId == card.DatabaseId)).ToList();
            }

            DrawFromDrawPile(_handSize, CardMoveCause.Unspecified);
        }

        #endregion

        #region Gameplay Actions

        public override void DrawCard(DrawGameplayAction drawAction)
        {
            var sourcePile = GetCardPile(drawAction.FromPile);
            var destinationPile = GetCardPile(drawAction.ToPile);
            if (sourcePile == null || destinationPile == null)
            {
                return;
            }

            var count = drawAction.RefillHand ? Math.Max(_handSize - _hand.Count, 0) : drawAction.Count;
            for (int i = 0; i < count; i++)
            {
                var candidates = sourcePile.Where(card => drawAction.CardType == CardType.Any || card.CardType == drawAction.CardType).ToList();
                if (candidates.Count == 0)
                {
                    if (drawAction.FromPile == CardPileType.DrawPile && sourcePile.Count == 0)
                    {
                        NotifyDrawPileEmptied();
                    }
                    return;
                }

                Card card;
                if (drawAction.AtRandom && candidates.Count > 1)
                {
                    card = candidates[_rng.Next(candidates.Count)];
                    OnRandomnessOccured();
                }
                else
                {
                    card = drawAction.UseBottomOfPile ? candidates.Last() : candidates.First();
                }

                var playItForFree = drawAction.PlayItForFree && drawAction.ToPile == CardPileType.Hand;
                MoveCard(card, drawAction.FromPile, drawAction.ToPile, CardMoveCause.Unspecified, playItForFree);
            }
        }

        public override void PerformActionOnCard(MoveCardGameplayAction action)
        {
            if (action.FromZone == CardZoneType.Board)
            {
                var slots = _slots.Where(slot => slot.Card != null)
                                  .Where(slot => action.Slot == SlotType.Any || slot.Type == action.Slot)
                                  .Where(slot => action.CardStatus == CardStatus.None || slot.Card.HasStatus(action.CardStatus))
                                  .ToList();
                var count = action.AmountType == AmountType.All ? slots.Count : Math.Min(action.Count, slots.Count);
                if (action.AtRandom && count < slots.Count)
                {
                    slots = slots.ShuffleWith(_rng).ToList();
                    OnRandomnessOccured();
                }

                foreach (var slot in slots.Take(count))
                {
                    MoveCardFromSlot(slot.Type, action.MoveCardType, action.Cause);
                }
            }
            else
            {
                var cards = _hand.Where(card => action.CardStatus == CardStatus.None || card.HasStatus(action.CardStatus)).ToList();
                var count = action.AmountType == AmountType.All ? cards.Count : Math.Min(action.Count, cards.Count);
                if (action.AtRandom && count < cards.Count)
                {
                    cards = cards.ShuffleWith(_rng).ToList();
                    OnRandomnessOccured();
                }

                var destinationPile = GetDestinationPile(action.MoveCardType);
                foreach (var card in cards.Take(count))
                {
                    MoveCard(card, CardPileType.Hand, destinationPile, action.Cause, false);
                }
            }
        }

        public override void DrawSpecificCard(DrawSpecificCardCommand drawCommand)
        {
            var card = _cards.FirstOrDefault(c => c.SessionId == drawCommand.SessionId);
            if (card == null || !GetCardPile(drawCommand.FromPile).Contains(card))
            {
                return;
            }

            MoveCard(card, drawCommand.FromPile, drawCommand.ToPile, drawCommand.Cause, drawCommand.PlayItForFree);
        }

        public override void Reroll(List<int> rerolledCardsId)
        {
            var rerolledCards = rerolledCardsId.Select(id => _hand.Find(card => card.SessionId == id))
                                               .Where(card => card != null)
                                               .ToList();
            if (rerolledCards.Count == 0)
            {
                return;
            }

            // the rerolled cards go back under the draw pile, new ones come from its top, then the pile is shuffled
            foreach (var card in rerolledCards)
            {
                MoveCard(card, CardPileType.Hand, CardPileType.DrawPile, CardMoveCause.Unspecified, false);
            }

            DrawFromDrawPile(rerolledCards.Count, CardMoveCause.Unspecified);

            ShuffleDrawPile();
        }

        public override void DiscardWeakestCard(CardMoveCause cause)
        {
            var equipedSlots = _slots.Where(slot => slot.Card != null).ToList();
            if (equipedSlots.Count == 0)
            {
                return;
            }

            var lowestCost = equipedSlots.Min(slot => slot.Card.CardInfo.ManaCost);
            var weakestSlots = equipedSlots.Where(slot => slot.Card.CardInfo.ManaCost == lowestCost).ToList();

            var weakestSlot = weakestSlots[0];
            if (weakestSlots.Count > 1)
            {
                weakestSlot = weakestSlots[_rng.Next(weakestSlots.Count)];
                OnRandomnessOccured();
            }

            MoveCardFromSlot(weakestSlot.Type, MoveCardType.Cycle, cause);
        }

        public override void DiscardSlotCard(SlotType slotType, CardMoveCause cause)
        {
            if (GetCardInSlot(slotType) == null)
            {
                return;
            }

            MoveCardFromSlot(slotType, MoveCardType.Discard, cause);
        }

        /// <summary>
        /// Sends a card to the wound pile, wherever it stands (slot, being played or hand)
        /// </summary>
        public void DiscardCard(Card card)
        {
            if (card == null)
            {
                return;
            }

            var slot = GetSlotHoldingThisCard(card);
            if (slot != null)
            {
                MoveCardFromSlot(slot.Type, MoveCardType.Discard, CardMoveCause.Unspecified);
                return;
            }

            if (_beingPlayedCards.Contains(card))
            {
                _beingPlayedCards.Remove(card);
                _woundPile.Add(card);
                OnCardRemovedFromBoard(new CardRemovedFromBoardArgs
                {
                    EventActor = _ownerPlayer,
                    Card = card,
                    WasFaceDownBeforeLeaving = card.FaceDown
                });
                return;
            }

            if (_hand.Contains(card))
            {
                MoveCard(card, CardPileType.Hand, CardPileType.WoundPile, CardMoveCause.Unspecified, false);
            }
        }

        #endregion

        #region Turn Management

        /// <summary>
        /// At the end of his turn, the player fills his hand up again from the draw pile
        /// </summary>
        protected override void OnStopBeingActive()
        {
            var missingCards = _handSize - _hand.Count;
            if (missingCards > 0)
            {
                DrawFromDrawPile(missingCards, CardMoveCause.Unspecified);
            }
        }

        #endregion

        #region Helpers

        private void DrawFromDrawPile(int count, CardMoveCause cause)
        {
            for (int i = 0; i < count; i++)
            {
                if (_drawPile.Count == 0)
                {
                    NotifyDrawPileEmptied();
                    return;
                }

                MoveCard(_drawPile[0], CardPileType.DrawPile, CardPileType.Hand, cause, false);
            }
        }

        private void MoveCard(Card card, CardPileType fromPile, CardPileType toPile, CardMoveCause cause, bool playItForFree)
        {
            // what enters the hand gets known by its owner, what is played or thrown away gets known by everybody
            if (toPile == CardPileType.Hand)
            {
                SendKnowledge(card, playItForFree && !card.IsTrap ? ActorType.AllPlayers : _ownerPlayer);
            }
            else if (toPile == CardPileType.WoundPile || toPile == CardPileType.TrashPile)
            {
                SendKnowledge(card, ActorType.AllPlayers);
            }

            var command = new DrawSpecificCardCommand
            {
                Sender = ActorType.Server,
                Receiver = ActorType.AllPlayers,
                ActualTargetPlayer = _ownerPlayer,
                SessionId = card.SessionId,
                FromPile = fromPile,
                ToPile = toPile,
                Cause = cause,
                PlayItForFree = playItForFree
            };
            _networkGateway.Send(command);

            GetCardPile(fromPile).Remove(card);
            GetCardPile(toPile).Add(card);
            GenerateAppropriateEvent(fromPile, toPile, card, cause);

            if (playItForFree)
            {
                PlayCard(_character, card.SessionId, true);
            }
        }

        private void MoveCardFromSlot(SlotType slotType, MoveCardType moveCardType, CardMoveCause cause)
        {
            var command = new MoveCardFromSlotCommand
            {
                Sender = ActorType.Server,
                Receiver = ActorType.AllPlayers,
                ActualTargetPlayer = _ownerPlayer,
                Slot = slotType,
                MoveCardType = moveCardType,
                Cause = cause
            };
            _networkGateway.Send(command);

            PerformActionOnCardInSlot(slotType, moveCardType, cause);
        }

        private void SendKnowledge(Card card, ActorType receiver)
        {
            var command = new GainKnowledgeCommand
            {
                Sender = ActorType.Server,
                Receiver = receiver,
                ActualTargetPlayer = _ownerPlayer,
                SessionId = card.SessionId,
                DatabaseId = card.DatabaseId,
                IsFoil = card.IsFoil
            };
            _networkGateway.Send(command);
        }

        private void NotifyDrawPileEmptied()
        {
            var command = new NotifyPileEmptiedCommand
            {
                Sender = ActorType.Server,
                Receiver = ActorType.AllPlayers,
                ActualTargetPlayer = _ownerPlayer,
                Pile = CardPileType.DrawPile
            };
            _networkGateway.Send(command);

            NotifyPileEmptied(command);
        }

        private static CardPileType GetDestinationPile(MoveCardType moveCardType)
        {
            switch (moveCardType)
            {
                case MoveCardType.Cycle:
                    return CardPileType.DrawPile;
                case MoveCardType.Destroy:
                    return CardPileType.TrashPile;
                default:
                    return CardPileType.WoundPile;
            }
        }

        #endregion
    }
}
