using System;

namespace Assets.Scripts.DataHolders
{
    public class CollectionModifiedArgs : EventArgs
    {
        public CollectionModifiedArgs(int cardId, CardAlternateRarity rarity, int variation)
        {
            CardId = cardId;
            Rarity = rarity;
            Variation = variation;
        }

        public int CardId { get; private set; }

        public CardAlternateRarity Rarity { get; private set; }

        public int Variation { get; private set; }
    }
}
