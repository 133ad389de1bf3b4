/*
 * Fires when a played card, reported by a CardPlayedArgs, meets every filter of a
 * PlayedCardTriggerHolder. If IsEquipCard is set, the card must have an equip trigger. It must
 * have the configured card ability unless that is None. It must be played by the configured side,
 * and be of the configured card type unless that is Any.
 */
using System;
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class PlayedCardTrigger : Trigger
    {
        private PlayedCardTriggerHolder _infos;

        [UsedImplicitly] public PlayerType Player => _infos.Player;
        [UsedImplicitly] public CardType PlayedCardType => _infos.PlayedCardType;
        [UsedImplicitly] public bool IsEquipCard => _infos.IsEquipCard;
        [UsedImplicitly] public CardAbilities CardAbility => _infos.CardAbility;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as PlayedCardTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var playEvent = eventArguments as CardPlayedArgs;
            if (playEvent != null)
            {
                // The equip and ability filters return early. The player and type results are
                // computed afterward and combined in the final return.
                if (IsEquipCard && !playEvent.Card.HasAnEquipTrigger())
                {
                    return false;
                }

                if ((CardAbility != CardAbilities.None) && !playEvent.Card.HasCardAbility(CardAbility))
                {
                    return false;
                }

                var playerMatches = true;
                if (Player != PlayerType.Any)
                {
                    // Player picks the owner; any other non-Any value picks the player
                    // GameTools.GetOtherPlayer returns for the owner.
                    var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                    playerMatches = player == eventArguments.EventActor;
                }

                // CardType.Any accepts every played card. Otherwise the card's info type must be
                // equal.
                var isMatchingCardType = PlayedCardType == CardType.Any ||
                                         playEvent.Card.CardInfo.Type == PlayedCardType;

                return isMatchingCardType && playerMatches;
            }

            return false;
        }
    }
}
