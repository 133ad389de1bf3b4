/*
 * Holds one player deck: its name, file name, character class, deck type, identifier and card
 * collection. A Dirty flag records changes and is raised by property setters, by card edits and by
 * the collection's modification event. The deck-building rules live here as well: a per-card check
 * against the card and class databases, a profile check that also requires enough owned copies,
 * and a full-deck check that replays every card into an empty deck so the per-card limits add up.
 * Two helpers decide whether a validity result must stop saving or selecting the deck, and
 * ValidateContent strips cards that should not be in the deck.
 */
using FullSerializer;
using Assets.Scripts.Localization;
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class DeckHolder
    {
        [SerializeField, fsProperty] private string _name;
        [SerializeField, fsProperty] private string _fileName;
        [SerializeField, fsProperty] private CharacterClassType _class;
        [SerializeField, fsProperty] private DeckType _deckType;
        /// <summary>
        /// Set only at construction; there is no setter.
        /// </summary>
        [SerializeField, fsProperty] private Guid _id;

        [fsProperty, SerializeField] private CardsCollection _cards = new CardsCollection();

        /// <summary>
        /// Not serialized; raised by any changed property or card edit and left for callers to
        /// reset through Dirty.
        /// </summary>
        private bool _dirty;

        public DeckHolder(Guid id)
        {
            _id = id;
            // Subscribing here means that edits made directly on Cards, not just through AddCard
            // and RemoveCard, also mark the deck dirty.
            _cards.CollectionHasBeenModified += ModifiedCardsCollectionHandler;
        }

        public DeckHolder() : this(Guid.NewGuid())
        {

        }
        
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Assigning the same name is a no-op, so Dirty rises only on a real change;
                // FileName, Class and DeckType follow the same pattern.
                if (_name == value)
                {
                    return;
                }
                _name = value;
                Dirty = true;
            }
        }

        public string DisplayedName
        {
            // Only custom decks show their own name; every other deck type shows the localized
            // basic-deck label.
            get { return _deckType == DeckType.Custom ? Name : Strings.Get(StringID.PLAY_BTN_BASIC_DECK); }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName == value)
                {
                    return;
                }
                _fileName = value;
                Dirty = true;
            }
        }

        public CardsCollection Cards
        {
            get
            {
                return _cards;
            }
            set
            {
                _cards = value;
            }
        }

        public CharacterClassType Class
        {
            get { return _class; }
            set
            {
                if (_class == value)
                {
                    return;
                }
                _class = value;
                Dirty = true;
            }
        }

        public DeckType DeckType
        {
            get { return _deckType; }
            set
            {
                if (_deckType == value)
                {
                    return;
                }
                _deckType = value;
                Dirty = true;
            }
        }

        public Guid Id
        {
            get { return _id; }
        }

        ~DeckHolder()
        {
            _cards.CollectionHasBeenModified -= ModifiedCardsCollectionHandler;
        }

        private void ModifiedCardsCollectionHandler(object sender, CollectionModifiedArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Adds one copy of the given rarity; Dirty is set here whether or not the collection
        /// raises its event.
        /// </summary>
        public void AddCard(int id, CardAlternateRarity rarity)
        {
            Cards.AddCard(id, 1, rarity);
            Dirty = true;
        }

        public void RemoveCard(int id, CardAlternateRarity rarity)
        {
            Cards.RemoveCard(id, 1, rarity);
            Dirty = true;
        }

        /// <summary>
        /// Checks run in order and the first failure wins: unknown card, unknown deck class, card
        /// not playable by the class, a second copy of a legendary, a third copy of any card, then
        /// a deck already at 20. The copy count here uses the id alone, while the profile check
        /// counts per rarity.
        /// </summary>
        public DeckValidity CheckCardAdditionValidityWithoutProfile(int databaseIndex)
        {
            CardHolder cardInfos = Globals.CardsDatabase.FindCard(databaseIndex);
            if (cardInfos == null)
            {
                return DeckValidity.UnknownCard;
            }

            CharacterClass deckClass = Globals.CharacterClassesDatabase.GetCharacterClass(_class);
            if (deckClass == null)
            {
                return DeckValidity.UnknownDeckClass;
            }

            if (!cardInfos.CanBePlayedBy(_class))
            {
                return DeckValidity.NotUsableByThisClass;
            }

            if (cardInfos.Rarity == CardRarity.Legendary && _cards.Contains(databaseIndex))
            {
                return DeckValidity.TooMuchOfTheSameLegendary;
            }

            int quantityInDeck = _cards.GetCardQuantity(databaseIndex);
            if (quantityInDeck >= 2)
            {
                return DeckValidity.TooMuchOfTheSameCard;
            }

            // The count is taken before the addition, so a deck at 19 still accepts one more card
            // and reaches the 20 that ComputeValidityBasedOnProfile requires.
            if (_cards.Count() >= 20)
            {
                return DeckValidity.TooMuchCards;
            }

            return DeckValidity.Valid;
        }

        /// <summary>
        /// Runs the rule check first, then requires the collection to own one more copy of this id
        /// and rarity than the deck already holds; e.g. with one foil copy in the deck and one foil
        /// owned, 1 &lt; 2 gives NotEnoughInCardsCollection.
        /// </summary>
        public DeckValidity CheckCardAdditionValidityBasedOnProfile(int databaseIndex, CardAlternateRarity rarity, CardsCollection availableCards)
        {
            DeckValidity result = CheckCardAdditionValidityWithoutProfile(databaseIndex);
            if (result == DeckValidity.Valid)
            {
                int quantityInDeck = Cards.GetCardQuantity(databaseIndex, rarity);
                if (availableCards.GetCardQuantity(databaseIndex, rarity) < quantityInDeck + 1)
                {
                    result = DeckValidity.NotEnoughInCardsCollection;
                }
            }
            return result;
        }

        public DeckValidity CheckCardAdditionValidityBasedOnProfile(int databaseIndex, bool isFoil, CardsCollection availableCards)
        {
            // Turns the foil flag into a CardAlternateRarity through CardsCollection and reuses
            // the rarity overload.
            return CheckCardAdditionValidityBasedOnProfile(databaseIndex, CardsCollection.AlternateRarity(isFoil), availableCards);
        }

        /// <summary>
        /// Builds a throwaway deck with the same class, type and name and adds the cards to it one
        /// at a time, rarity by rarity, so each check sees the copies already added; the first
        /// failing card's result is returned. A deck whose cards all pass but which holds fewer
        /// than 20 gives NotEnoughCards.
        /// </summary>
        public DeckValidity ComputeValidityBasedOnProfile(CardsCollection availableCards)
        {
            // The throwaway deck gets a fresh Guid, and the checks leave this deck's own cards
            // untouched.
            DeckHolder validityDeck = new DeckHolder() { Class = _class, DeckType = _deckType, Name = _name };

            foreach (CardAlternateRarity rarity in Enum.GetValues(typeof(CardAlternateRarity)))
            {
                IEnumerable<CollectedCard> cardsOfThisRarity = _cards.GetCards(rarity);
                foreach (CollectedCard card in cardsOfThisRarity)
                {
                    DeckValidity validity = validityDeck.CheckCardAdditionValidityBasedOnProfile(card.Infos.DatabaseId, rarity, availableCards);
                    if (validity != DeckValidity.Valid)
                    {
                        return validity;
                    }
                    validityDeck.AddCard(card.CardId, rarity);
                }
            }

            if (validityDeck.Cards.Count() < 20)
            {
                return DeckValidity.NotEnoughCards;
            }

            return DeckValidity.Valid;
        }

        public bool ShouldDeckValidityInterruptDeckStorage(DeckValidity validity)
        {
            // An incomplete deck can still be saved; every other failure blocks storage.
            if ((validity == DeckValidity.Valid) || (validity == DeckValidity.NotEnoughCards))
            {
                return false;
            }

            return true;
        }

        public bool ShouldDeckValidityInterruptDeckSelection(DeckValidity validity)
        {
            // Selecting a deck for play needs it to be fully valid, so NotEnoughCards also blocks
            // here.
            return validity != DeckValidity.Valid;
        }

        /// <summary>
        /// Removes unreleased cards and, in basic decks, any card that is not common; &amp;&amp;
        /// binds tighter than ||, so the rarity test applies only to basic decks.
        /// </summary>
        public void ValidateContent()
        {
            // Cards are gathered first and removed after the loop, so the collection is not
            // changed while AllCards is being enumerated.
            List<CollectedCard> toRemove = new List<CollectedCard>();
            foreach (CollectedCard card in _cards.AllCards)
            {
                if (!card.Infos.Released || _deckType == DeckType.Basic && card.Infos.Rarity != CardRarity.Common)
                {
                    toRemove.Add(card);
                }
            }

            if (toRemove.Count > 0)
            {
                // The warning lists how many cards were found, the deck name and class, and then
                // each offending card id.
                string log = "Warning : " + toRemove.Count + " invalid cards detected in deck " + Name + " (" + _class + "): ";
                log = toRemove.Aggregate(log, (current, card) => current + card.CardId + " ");
                Debug.LogWarning(log);
            }

            foreach (CollectedCard card in toRemove)
            {
                // Removal goes by card id rather than by the collected entry.
                _cards.RemoveAllOccurencesOf(card.CardId);
            }
        }

    }
}
