using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class CardsCollection
    {
        [fsProperty, SerializeField] private List<CollectedCard> _cards = new List<CollectedCard>();

        public event EventHandler<CollectionModifiedArgs> CollectionHasBeenModified;

        public static CardAlternateRarity AlternateRarity(bool isFoil)
        {
            return isFoil ? CardAlternateRarity.Foil : CardAlternateRarity.Regular;
        }

        public IEnumerable<CollectedCard> AllCards
        {
            get
            {
                foreach (CollectedCard card in _cards.ToArray())
                {
                    for (int i = 0; i < card.Count; i++)
                    {
                        yield return card;
                    }
                }
            }
        }

        public IEnumerable<CollectedCard> AllUniqueCards
        {
            get
            {
                foreach (CollectedCard card in _cards.ToArray())
                {
                    if (card.Count > 0)
                    {
                        yield return card;
                    }
                }
            }
        }

        public IEnumerable<CollectedCard> GetCards(CardAlternateRarity rarity)
        {
            foreach (CollectedCard card in _cards.ToArray())
            {
                if (card.Rarity != rarity)
                {
                    continue;
                }
                for (int i = 0; i < card.Count; i++)
                {
                    yield return card;
                }
            }
        }

        public int Count()
        {
            int count = 0;
            foreach (CollectedCard card in _cards)
            {
                count += card.Count;
            }
            return count;
        }

        public bool Contains(int cardId)
        {
            return GetCardQuantity(cardId) > 0;
        }

        public bool Contains(int cardId, CardAlternateRarity rarity)
        {
            return GetCardQuantity(cardId, rarity) > 0;
        }

        public int GetCardQuantity(int cardId)
        {
            return GetCardQuantity(cardId, CardAlternateRarity.Regular) + GetCardQuantity(cardId, CardAlternateRarity.Foil);
        }

        public int GetCardQuantity(int cardId, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            return card != null ? card.Count : 0;
        }

        public void AddCard(int cardId, int count, CardAlternateRarity rarity = CardAlternateRarity.Regular)
        {
            if (count <= 0)
            {
                return;
            }
            CollectedCard card = Find(cardId, rarity);
            if (card == null)
            {
                card = new CollectedCard(cardId, rarity);
                _cards.Add(card);
            }
            card.Count += count;
            OnCollectionModified(cardId, rarity, count);
        }

        public void AddRegularCardUpTo(int cardId, int count)
        {
            int missing = count - GetCardQuantity(cardId, CardAlternateRarity.Regular);
            if (missing > 0)
            {
                AddCard(cardId, missing, CardAlternateRarity.Regular);
            }
        }

        public void RemoveCard(int cardId, int count, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            if (card == null || count <= 0)
            {
                return;
            }
            int removed = Math.Min(count, card.Count);
            card.Count -= removed;
            if (card.Count == 0)
            {
                _cards.Remove(card);
            }
            OnCollectionModified(cardId, rarity, -removed);
        }

        public void RemoveAllOccurencesOf(int cardId)
        {
            RemoveAllOccurencesOf(cardId, CardAlternateRarity.Regular);
            RemoveAllOccurencesOf(cardId, CardAlternateRarity.Foil);
        }

        public void RemoveAllOccurencesOf(int cardId, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            if (card != null)
            {
                RemoveCard(cardId, card.Count, rarity);
                _cards.Remove(card);
            }
        }

        public bool IsNewCard(int cardId, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            return card != null && card.IsNew;
        }

        public void SetCardAsNew(int cardId, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            if (card != null)
            {
                card.IsNew = true;
            }
        }

        public void UnsetCardAsNew(int cardId, CardAlternateRarity rarity)
        {
            CollectedCard card = Find(cardId, rarity);
            if (card != null)
            {
                card.IsNew = false;
            }
        }

        private CollectedCard Find(int cardId, CardAlternateRarity rarity)
        {
            return _cards.Find(delegate(CollectedCard card) { return card.CardId == cardId && card.Rarity == rarity; });
        }

        private void OnCollectionModified(int cardId, CardAlternateRarity rarity, int variation)
        {
            var handler = CollectionHasBeenModified;
            if (handler != null)
            {
                handler(this, new CollectionModifiedArgs(cardId, rarity, variation));
            }
        }
    }
}
