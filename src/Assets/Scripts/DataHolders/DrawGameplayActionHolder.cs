/*
 * Serializable data record for a draw action that moves cards from one pile to another. It covers
 * the count, a card type filter, random or bottom-of-pile selection, refilling the hand and
 * playing the drawn card for free. The constructor sets only the action tag and class.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class DrawGameplayActionHolder : GameplayActionHolder
    {
        /// <summary>
        /// Starts at 1, so a default draw takes one card.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _count = 1;

        [fsProperty]
        [SerializeField]
        private CardType _cardType = CardType.Any;

        [fsProperty]
        [SerializeField]
        private bool _atRandom = false;

        [fsProperty]
        [SerializeField]
        private bool _refillHand = false;

        /// <summary>
        /// No initializer, so the source pile is the first member of CardPileType, whereas the
        /// destination below defaults to Hand.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private CardPileType _fromPile;

        [fsProperty]
        [SerializeField]
        private CardPileType _toPile = CardPileType.Hand;

        /// <summary>
        /// Starts false, as do _atRandom, _refillHand and _playItForFree, so a plain draw uses none
        /// of these options unless one is switched on.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private bool _useBottomOfPile = false;

        [fsProperty]
        [SerializeField]
        private bool _playItForFree = false;

        public DrawGameplayActionHolder()
        {
            Type = GameplayActionType.Draw;
            ActionClass = typeof(DrawGameplayAction);
        }

        public int Count { get { return _count; } set { _count = value; } }
        public CardType CardType { get { return _cardType; } set { _cardType = value; } }
        public bool AtRandom { get { return _atRandom; } set { _atRandom = value; } }
        public bool RefillHand { get { return _refillHand; } set { _refillHand = value; } }
        public CardPileType FromPile { get { return _fromPile; } set { _fromPile = value; } }
        public CardPileType ToPile { get { return _toPile; } set { _toPile = value; } }
        public bool UseBottomOfPile { get { return _useBottomOfPile; } set { _useBottomOfPile = value; } }
        public bool PlayItForFree { get { return _playItForFree; } set { _playItForFree = value; } }
    }
}
