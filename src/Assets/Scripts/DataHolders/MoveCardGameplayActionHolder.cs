/*
 * Serializable data record for an action that moves cards out of a zone. It selects them by move
 * type, amount mode, count, slot and card status, and reports the card status it refers to.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class MoveCardGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private MoveCardType _moveCardType;

        [fsProperty]
        [SerializeField]
        private AmountType _amountType;

        [fsProperty]
        [SerializeField]
        private int _count = 1;

        /// <summary>
        /// Defaults to true, unlike the draw holder's _atRandom, so card moves pick at random
        /// unless this is turned off.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private bool _atRandom = true;

        /// <summary>
        /// No initializer, so the source is the first member of CardZoneType. _slot, in contrast,
        /// starts on Any.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private CardZoneType _fromZone;

        [fsProperty]
        [SerializeField]
        private SlotType _slot = SlotType.Any;

        [fsProperty]
        [SerializeField]
        private CardStatus _cardStatus;

        public MoveCardGameplayActionHolder()
        {
            Type = GameplayActionType.MoveCard;
            ActionClass = typeof(MoveCardGameplayAction);
        }

        public MoveCardType MoveCardType { get { return _moveCardType; } set { _moveCardType = value; } }
        public AmountType AmountType { get { return _amountType; } set { _amountType = value; } }
        public int Count { get { return _count; } set { _count = value; } }
        public bool AtRandom { get { return _atRandom; } set { _atRandom = value; } }
        public CardZoneType FromZone { get { return _fromZone; } set { _fromZone = value; } }
        public SlotType Slot { get { return _slot; } set { _slot = value; } }
        public CardStatus CardStatus { get { return _cardStatus; } set { _cardStatus = value; } }

        /// <summary>
        /// Compares the stored status without checking MoveCardType or _amountType. A holder whose
        /// _cardStatus was never set still matches the enum's zero value.
        /// </summary>
        public override bool IsReferencingCardStatus(CardStatus status)
        {
            return CardStatus == status;
        }
    }
}
