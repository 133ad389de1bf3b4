/*
 * Stores the card database as a serialized list plus a highest-id counter, and keeps an id-to-card
 * dictionary for lookups. The dictionary is not serialized: after FullSerializer deserializes a
 * CardsListHolder, the processor calls OnDeserialized, which runs GenerateDictionary to make sure
 * an id-0 unknown card exists and to key every card by DatabaseId. DoesCardExists and FindCard
 * read the dictionary, while counting, filtering and random picks read the list. AddNewEmptyCard
 * updates both; AddUnknownCard, RemoveCard and Reset change only the list.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    /// <summary>
    /// Attached to CardsListHolder via its fsObject attribute; of the hooks, only
    /// OnAfterDeserialize does any work.
    /// </summary>
    public class CardsListHolderProcessor : fsObjectProcessor
    {
        public override bool CanProcess(Type type)
        {
            return type == typeof(CardsListHolder);
        }

        public override void OnBeforeDeserialize(Type storageType, ref fsData data)
        {
        }

        public override void OnAfterDeserialize(Type storageType, object instance)
        {
            var cardsListHolder = instance as CardsListHolder;
            if (cardsListHolder != null)
            {
                cardsListHolder.OnDeserialized();
            }
        }

        public override void OnBeforeSerialize(Type storageType, object instance)
        {
        }

        public override void OnAfterSerialize(Type storageType, object instance, ref fsData data)
        {
        }
    }

    [Serializable]
    [fsObject(Processor = typeof(CardsListHolderProcessor))]
    public class CardsListHolder
    {
        [SerializeField] [fsProperty]
        private List<CardHolder> _cards = new List<CardHolder>();

        [SerializeField] [fsProperty]
        private int _highestDatabaseIndex = 0;

        /// <summary>
        /// Lookup cache keyed by DatabaseId; FullSerializer skips it and Unity does not serialize
        /// dictionaries, so it is rebuilt by GenerateDictionary.
        /// </summary>
        [fsIgnore]
        private Dictionary<int, CardHolder> _sortedCards = new Dictionary<int, CardHolder>();

        public List<CardHolder> Cards { get { return _cards; } }

        public void OnDeserialized()
        {
            GenerateDictionary();
        }

        /// <summary>
        /// Increments before returning, so a fresh holder hands out 1 first and 0 stays reserved
        /// for the unknown card. Example: the counter at 5 returns 6 and stores 6.
        /// </summary>
        public int GenerateNewDatabaseIndex()
        {
            _highestDatabaseIndex++;
            return _highestDatabaseIndex;
        }

        public CardHolder AddNewEmptyCard()
        {
            var card = new CardHolder { DatabaseId = GenerateNewDatabaseIndex() };
            Cards.Add(card);
            _sortedCards[card.DatabaseId] = card;
            return card;
        }

        public CardHolder AddUnknownCard()
        {
            // Reuses an existing id-0 card instead of adding another; a newly created one goes
            // only into the list, not into _sortedCards.
            var existingUnkownCard = _cards.FirstOrDefault(card => card.DatabaseId == 0);
            if (existingUnkownCard != null)
            {
                return existingUnkownCard;
            }

            CardHolder newUnknownCard = new CardHolder { DatabaseId = 0, Name = "UNKNOWN" };
            Cards.Add(newUnknownCard);
            return newUnknownCard;
        }

        public void RemoveCard(CardHolder card)
        {
            Cards.Remove(card);
        }

        void GenerateDictionary()
        {
            // The unknown card is added first so that it is included in the rebuilt dictionary;
            // ToDictionary throws if two cards share a DatabaseId.
            AddUnknownCard();

            _sortedCards = new Dictionary<int, CardHolder>();
            _sortedCards = _cards.ToDictionary(x => x.DatabaseId);
        }

        public bool DoesCardExists(int databaseId)
        {
            return _sortedCards.ContainsKey(databaseId);
        }

        public CardHolder FindCard(int databaseId)
        {
            // The indexer throws KeyNotFoundException for an unknown id, so callers check
            // DoesCardExists first, as IsAValidDeckContent does.
            return _sortedCards[databaseId];
        }

        public int CountCard(CharacterClassType characterClassType)
        {
            // Counts only released cards of exactly this class, unlike
            // GetPlayableReleasedCardsByCharacterClass, which also includes cards of class None.
            return Cards.Count(card => card.Released && card.Class == characterClassType);
        }

        public IEnumerable<CardHolder> GetPlayableReleasedCardsByCharacterClass(CharacterClassType characterClassType)
        {
            return _cards.Where(card => card.CanBePlayedBy(characterClassType) && card.Released);
        }

        public CardHolder GetOrCreateUnknownReferenceCard()
        {
            var unknownCard = _cards.FirstOrDefault(card => card.DatabaseId == 0);
            if(unknownCard == null)
            {
                unknownCard = AddUnknownCard();
                unknownCard.Name = "UNKNOWN";
            }

            return unknownCard;
        }
        
        public CardHolder GetRandomCard(System.Random rng)
        {
            if (Cards.Count == 0)
            {
                return null;
            }

            // Next(Count) yields an index from 0 to Count - 1, and the pick is taken from the
            // whole list, released or not, unknown card included.
            int index = rng.Next(Cards.Count);
            return Cards[index];
        }

        public void Reset()
        {
            Cards.Clear();
        }

        /// <summary>
        /// A deck is valid when every id exists in the dictionary, appears at most twice, and a
        /// legendary card appears at most once; an empty array is valid. Example: [7, 7, 7] fails
        /// the count check, and [9, 9] fails if card 9 is legendary.
        /// </summary>
        public bool IsAValidDeckContent(int[] cardsId)
        {
            var idGroup = cardsId.GroupBy(id => id);
            foreach(var group in idGroup)
            {
                if(group.Count() > 2)
                {
                    return false;
                }

                var card = DoesCardExists(group.Key) ? FindCard(group.Key) : null;
                if(card == null)
                {
                    return false;
                }

                if(card.Rarity == CardRarity.Legendary && group.Count() > 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
