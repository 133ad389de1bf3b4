using System;

namespace Assets.Scripts.DataHolders
{
    /// <summary>
    /// Minimum data required to get a loot according to some preconditions
    /// </summary>
    [Serializable]
    public class RewardCardInfoHolder
    {
        /// <summary>
        /// Type of card given as loot
        /// </summary>
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private RewardCardType _cardType;
        /// <summary>
        /// Only valid if card type is specific
        /// </summary>
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private CardRarity _rarity;
        /// <summary>
        /// Only valid if card type is specific
        /// </summary>
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private CardSet _cardSet;


        public enum RewardCardType
        {
            SpecificCard = 0,
            Random = 1
        }

        public RewardCardType CardType
        {
            get { return _cardType; }
            set { _cardType = value; }
        }

        public CardRarity Rarity
        {
            get { return _rarity; }
            set { _rarity = value; }
        }

        public CardSet CardSet
        {
            get { return _cardSet; }
            set { _cardSet = value; }
        }
    }
}
