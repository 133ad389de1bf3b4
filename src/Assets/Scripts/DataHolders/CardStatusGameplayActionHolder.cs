/*
 * Serializable data record for an action that applies a card status to cards of a given type.
 * CanInflictCardStatus lets callers ask whether this action applies a particular status.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class CardStatusGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private CardStatus _status;

        [fsProperty]
        [SerializeField]
        private CardType _cardType = CardType.Any;

        public CardStatusGameplayActionHolder()
        {
            Type = GameplayActionType.CardStatus;
            ActionClass = typeof(CardStatusGameplayAction);
        }

        public CardStatus Status { get { return _status; } set { _status = value; } }
        public CardType CardType { get { return _cardType; } set { _cardType = value; } }

        /// <summary>
        /// Exact match on Status only. _cardType plays no part, so a holder limited to one card
        /// type still answers true for its status.
        /// </summary>
        public override bool CanInflictCardStatus(CardStatus cardStatus)
        {
            return Status == cardStatus;
        }
    }
}
