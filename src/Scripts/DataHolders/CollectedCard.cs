using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class CollectedCard
    {
        [fsProperty, SerializeField] private int _cardId;
        [fsProperty, SerializeField] private CardAlternateRarity _rarity;
        [fsProperty, SerializeField] private int _count;
        [fsProperty, SerializeField] private bool _isNew;

        public CollectedCard()
        {
        }

        public CollectedCard(int cardId, CardAlternateRarity rarity)
        {
            _cardId = cardId;
            _rarity = rarity;
        }

        public int CardId
        {
            get { return _cardId; }
        }

        public CardAlternateRarity Rarity
        {
            get { return _rarity; }
        }

        public bool IsFoil
        {
            get { return _rarity == CardAlternateRarity.Foil; }
        }

        [fsIgnore]
        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        [fsIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        public CardHolder Infos
        {
            get { return Globals.CardsDatabase.FindCard(_cardId); }
        }

        public override bool Equals(object obj)
        {
            CollectedCard other = obj as CollectedCard;
            if (other == null)
            {
                return false;
            }
            return other._cardId == _cardId && other._rarity == _rarity;
        }

        public override int GetHashCode()
        {
            return _cardId * 2 + (int)_rarity;
        }
    }
}
