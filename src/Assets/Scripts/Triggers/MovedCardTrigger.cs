/*
 * Fires when a card event matches a MovedCardTriggerHolder; the events are a card being cycled,
 * drawn, crushed, discarded or destroyed. Any event that is not a CardEventArgs is rejected first.
 * Four conditions are then worked out separately and combined at the end: the actor side, the card
 * type, the event class named by Event, and, for cycling only, whether an unleashed fury caused
 * the cycle.
 */
using System;
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class MovedCardTrigger : Trigger
    {
        private MovedCardTriggerHolder _infos;

        [UsedImplicitly] public PlayerType Player => _infos.Player;
        [UsedImplicitly] public CardType CardType => _infos.CardType;
        [UsedImplicitly] public CardEventType Event => _infos.Event;
        [UsedImplicitly] public bool OnlyCycledByFuryLaunch => _infos.OnlyCycledByFuryLaunch;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as MovedCardTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }
            if ((eventArguments as CardEventArgs) == null)
            {
                return false;
            }
            var updatedCards = eventArguments as CardEventArgs;

            var isLocalActor = true;
            if (Player != PlayerType.Any)
            {
                var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                isLocalActor = player == eventArguments.EventActor;
            }

            // The moved card's info type must equal the configured type, unless the trigger
            // accepts CardType.Any.
            var isMatchingCardType = this.CardType == CardType.Any || updatedCards.Card.CardInfo.Type == this.CardType;

            var eventMatchesTrigger = false;
            // Starts true, so the fury restriction affects only Cycled events. The other cases
            // leave it unchanged.
            var furyActivationMatches = true;
            switch (Event)
            {
                case CardEventType.Cycled:
                    var cycledCards = eventArguments as CardCycledArgs;
                    if (cycledCards != null)
                    {
                        eventMatchesTrigger = true;
                        // With OnlyCycledByFuryLaunch false, any cycle matches. With it true, only
                        // a CycleCause of CardMoveCause.FuryUnleashed does.
                        furyActivationMatches = !OnlyCycledByFuryLaunch || (cycledCards.CycleCause == CardMoveCause.FuryUnleashed);
                    }
                    break;
                case CardEventType.Drawn:
                    eventMatchesTrigger = eventArguments is CardDrawnArgs;
                    break;
                case CardEventType.Crushed:
                    eventMatchesTrigger = eventArguments is CardCrushedArgs;
                    break;
                case CardEventType.Discarded:
                    eventMatchesTrigger = eventArguments is CardDiscardedArgs;
                    break;
                case CardEventType.Destroyed:
                    eventMatchesTrigger = eventArguments is CardDestroyedArgs;
                    break;
            }

            // An Event value with no case leaves eventMatchesTrigger false, so the trigger never
            // fires for it.
            return isMatchingCardType && isLocalActor && eventMatchesTrigger && furyActivationMatches;
        }
    }
}
