/*
 * Shows the card collection in a scroll area, filtered and sorted, and marks which cards can be
 * dragged into the deck being edited. Loading always goes through the parameterless LoadCards,
 * which resets the entry count, rebuilds entries from the card database and then recomputes
 * visibility. The filter methods reload at once, except ClearFilter when told not to. A deck set
 * by LoadCardsForDeck drives foil choice, draggability and the feedback shown when a card is
 * touched. The card filter is static, so its settings are shared by every instance and outlive a
 * single load.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Filters;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Menus.Components;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class CollectionOverviewBody : RightBody
	{
		#region Editor references
		[SerializeField]
		private FeedbackPanel _feedbackPanelPrefab;

		[SerializeField]
		private GraphicCardCustomScrollArea _scrollArea;
		
		[SerializeField]
		private GameObject _uneditableDeckText;
		
		[SerializeField]
		private RectTransform _feedbackPanelHelper;
		#endregion
		
		#region Private Fields
		private FeedbackPanel _feedbackPanel;
		/// <summary>
		/// The deck being edited; null means browsing only, so no card is draggable and foil choice
		/// ignores deck contents.
		/// </summary>
		private DeckHolder _deck;

		/// <summary>
		/// Static: its class, name, mana and type settings are shared by every instance and persist
		/// between loads until ClearFilter.
		/// </summary>
		private static readonly CardFilter _cardFilter = new CardFilter();

		/// <summary>
		/// Number of entries added by the last load; entries are indexed from 0 to this count minus
		/// one, matching the scroll area's entry ids.
		/// </summary>
		private int _loadedCardsCount;

		/// <summary>
		/// When true, cards with no owned copy of either rarity are skipped.
		/// </summary>
		private bool _playerCardsOnly;
		#endregion

		#region MonoBehaviour
		private void Awake ()
		{
			_deck = null;
			_playerCardsOnly = true;
			_loadedCardsCount = 0;
			
			InitFeedbackPanel();
		}

		private void Start()
		{
			CardDragHandler.CardTouchedEvent.AddListener(CardTouchedHandler);
			CardDragHandler.CardReleasedEvent.AddListener(CardReleasedHandler);
		}

		private void InitFeedbackPanel()
		{
			_feedbackPanel = (FeedbackPanel)Instantiate(_feedbackPanelPrefab);
			_feedbackPanel.GetComponent<RectTransform>().SetParentAsRectOrigin(_feedbackPanelHelper);
			// Kept hidden until a card is touched.
			_feedbackPanel.Hide();
		}
		#endregion

		#region Public API
		public override void Show()
		{
			base.Show();

			RectTransform thisRect = GetComponent<RectTransform>();
			RectTransform scrollRect = _scrollArea.GetComponent<RectTransform>();
			
			// Math : This entire panel is inside its parent, masking off anything that goes outside it.
			// But the scroll area needs to scroll OUTSIDE the body visibility, so we need to set
			// its vertical size to the parent one.
			scrollRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, thisRect.sizeDelta.y);
		}

		public void EnableInteractions(bool on)
		{
			_scrollArea.EnableInteractions(on);
		}

		public void EnableClickOnCards(bool on)
		{
			CardDragHandler.EnableClickOnCards(on);
		}

		public void ShowUneditableDeckText(bool on)
		{
			_uneditableDeckText.SetActive(on);
		}

		public void ForgetDeck()
		{
			// After this, CouldBeAddedToDeck returns false for every card, but loaded entries keep
			// their draggability until UpdateCardsValidity or a reload.
			_deck = null;
		}

		private CardsCollection PlayerCardsList
		{
			// Read from the session on each access, so the current profile collection is used.
			get { return Menu.ClientProfileSession.CardsCollection; }
		}

		public RectTransform ScrollRectTransform
		{
			get
			{
				return _scrollArea.GetComponent<RectTransform>();
			}
		}

		public ScrollableCardDragHandler CardDragHandler
		{
			get
			{
				return _scrollArea.GetComponent<ScrollableCardDragHandler>();
			}
		}

		public Card2d GetCard(int entryId)
		{
			return _scrollArea.GetEntry(entryId);
		}

		public void LoadCardsForDeck(DeckHolder deck)
		{
			_deck = deck;

			// Deck editing clears the class-cards-only flag while LoadCardsForClass sets it; both
			// then set the class and reload.
			_cardFilter.SetClassCardsOnly(false);
			LoadCards(deck.Class);
		}

		public void LoadCardsForClass(CharacterClassType classType)
		{
			_cardFilter.SetClassCardsOnly(true);
			LoadCards(classType);
		}
		
		public void ReloadCards()
		{
			// Skipped when nothing is loaded, including when the last load matched no card, so it
			// never performs a first load.
			if (_loadedCardsCount > 0)
			{
				LoadCards();
			}
		}
		
		public void ClearCards()
		{
			_scrollArea.ClearLoadedEntries();
			CardDragHandler.ClearDraggedCards();
		}

		private void LoadCards(CharacterClassType classType)
		{
			_cardFilter.SetCharacterClass(classType);
			LoadCards();
		}

		private void LoadCards()
		{
			// Reset before entries are rebuilt, because AddCardToCollection uses it as the next
			// entry id.
			_loadedCardsCount = 0;
			_scrollArea.ResetLoadedEntries();
			AddCardsToCollection();
			// Run after all entries exist, so visibility covers the full list.
			_scrollArea.ComputeCardsVisibility();
		}

		public void UpdateCardsValidity()
		{
			if (_loadedCardsCount > 0)
			{
				// Walks entries in load order and fixes foil display, draggability and feedback in
				// place without rebuilding, e.g. after the deck has changed.
				for (int cardId = 0; cardId < _loadedCardsCount; cardId++)
				{
					Card2d card = _scrollArea.GetEntry(cardId);
					if (card != null)
					{
						bool shouldBeFoil = ShouldBeShownAsFoil(card.CardId);
						// Reinitialised only when the foil choice flipped, e.g. when the last
						// spare foil copy went into the deck.
						if (card.IsFoil != shouldBeFoil)
						{
							card.Initialize(card.CardId, shouldBeFoil);
						}
						
						// Uses card.IsFoil after any reinitialisation, so draggability matches the
						// rarity being shown.
						bool shouldBeDraggable = CouldBeAddedToDeck(card.CardId, card.IsFoil);

						// Locked cards get no addition feedback.
						if (!card.IsLocked)
						{
							card.SetAdditionValidityFeedback(
								GetAdditionFeedbackValidity(card.CardId, card.IsFoil, shouldBeDraggable));
						}

						_scrollArea.SetEntryDraggable(cardId, shouldBeDraggable);
					}
				}
			}
		}
		
		public bool CouldBeAddedToDeck(int cardId, bool isFoil)
		{
			bool couldBeAdded = false;
			// Only custom decks accept cards; any other deck type or no deck gives false.
			if (_deck != null && _deck.DeckType == DeckType.Custom)
			{
				DeckValidity cardAdditionValidity = _deck.CheckCardAdditionValidityBasedOnProfile(cardId, isFoil, PlayerCardsList);
				// Addition is allowed when the resulting validity would not interrupt storing the
				// deck.
				couldBeAdded = !_deck.ShouldDeckValidityInterruptDeckStorage(cardAdditionValidity);
			}
			
			return couldBeAdded;
		}
		#endregion

		#region Filters
		public bool IsFiltered
		{
			get { return _cardFilter.IsActive(); }
		}
		
		public CharacterClassType FilteredClass
		{
			get { return _cardFilter.FilteredClass; }
		}
		
		/// <summary>
		/// Filters Cards on ownership.
		/// </summary>
		/// <param name="playerCardsOnly">If true, only show cards the player owns in his collection.</param>
		public void FilterByOwnership(bool playerCardsOnly)
		{
			_playerCardsOnly = playerCardsOnly;
			LoadCards();
		}

		/// <summary>
		/// Filters Cards on name.
		/// </summary>
		/// <param name="cardName">Cards with this name will be shown.</param>
		public void FilterByName(string cardName)
		{
			_cardFilter.SetFilterByName(cardName);
			LoadCards();
		}

		/// <summary>
		/// Filters Cards on mana cost.
		/// </summary>
		/// <param name="manaCost">Cards with this mana cost will be shown.</param>
		/// <param name="on">Define if filter should be applied or not.</param>
		public void FilterByMana(int manaCost, bool on)
		{
			_cardFilter.SetFilterByManaCost(manaCost, on);
			LoadCards();
		}

		/// <summary>
		/// Filters Cards on type.
		/// </summary>
		/// <param name="cardType">Cards with this type will be shown.</param>
		/// <param name="on">Define if filter should be applied or not.</param>
		public void FilterByCardType(CardType cardType, bool on)
		{
			_cardFilter.SetFilterByType(cardType, on);
			LoadCards();
		}
		
		public void ClearFilter(bool reloadCollection)
		{
			_cardFilter.ClearFilter();
			// The ownership filter returns to its default of true along with the card filter; pass
			// false to leave the reload to a later load call.
			_playerCardsOnly = true;
			
			if(reloadCollection)
				LoadCards();
		}

		private bool FilterCard(CardHolder card)
		{
			// The quantity without a rarity is the owned total, and zero copies fails the
			// ownership filter.
			if (_playerCardsOnly && PlayerCardsList.GetCardQuantity(card.DatabaseId) == 0)
				return false;

			if (!_cardFilter.Filter(card))
				return false;

			return true;
		}
		#endregion

		#region Private Methods
		private void AddCardsToCollection()
		{
			// Sorted by mana cost, then type, class and database id, so the order is deterministic
			// with the id breaking ties.
			var cards = Globals.CardsDatabase.Cards
				.OrderBy(c => c.ManaCost)
				.ThenBy(c => c.Type)
				.ThenBy(c => c.Class)
				.ThenBy(c => c.DatabaseId)
				.ToList();

			for (int i = 0; i < cards.Count; i++)
			{
				CardHolder card = cards[i];

				if (FilterCard(card))
				{
					int maxRegularAmount = PlayerCardsList.GetCardQuantity(card.DatabaseId, CardAlternateRarity.Regular);
					int maxFoilAmount = PlayerCardsList.GetCardQuantity(card.DatabaseId, CardAlternateRarity.Foil);
					// Arguments go foil first, then regular, matching the overload's parameters.
					bool shouldBeFoil = ShouldBeShownAsFoil(card.DatabaseId, maxFoilAmount, maxRegularAmount);

					// Unowned cards are never marked new; for owned ones the new flag is checked
					// for the rarity being displayed.
					bool isNew = ((maxRegularAmount + maxFoilAmount) > 0) && Menu.ClientProfileSession.IsNewCard(
									 card.DatabaseId, shouldBeFoil
										 ? CardAlternateRarity.Foil
										 : CardAlternateRarity.Regular);

					AddCardToCollection(
						card.DatabaseId,
						shouldBeFoil,
						maxRegularAmount,
						maxFoilAmount,
						CouldBeAddedToDeck(card.DatabaseId, shouldBeFoil),
						isNew);
				}
			}
		}

		private void AddCardToCollection(int cardId, bool isFoil, int regularAmount, int foilAmount, bool draggable,
			bool isNew)
		{
			// The entry id is the current count, which is only incremented at the end.
			Card2d card = _scrollArea.AddNewEntry(_loadedCardsCount);
			card.Initialize(cardId, isFoil);
			card.SetAmount(regularAmount, foilAmount);
			card.SetFromType(Card2d.FromType.Collection);
			card.ActivateNewCardIndicator(isNew);

			if (!card.IsLocked)
			{
				card.SetAdditionValidityFeedback(
					GetAdditionFeedbackValidity(card.CardId, isFoil, draggable));
			}

			_scrollArea.SetEntryDraggable(_loadedCardsCount, draggable);
			++_loadedCardsCount;
		}

		private int ComputeFoilAmount(int cardId, int foilAmount)
		{
			// Deck copies are subtracted only when a deck exists and foils are owned. Example:
			// owning 2 foils with 2 in the deck leaves 0 spare foils.
			if (_deck != null && foilAmount > 0)
			{
				foilAmount -= _deck.Cards.GetCardQuantity(cardId, CardAlternateRarity.Foil);
			}

			return foilAmount;
		}

		private bool ShouldBeShownAsFoil(int cardId)
		{
			int foilAmountInCollection = PlayerCardsList.GetCardQuantity(cardId, CardAlternateRarity.Foil);
			int regularAmountInCollection = PlayerCardsList.GetCardQuantity(cardId, CardAlternateRarity.Regular);
			return ShouldBeShownAsFoil(cardId, foilAmountInCollection, regularAmountInCollection);
		}
		
		private bool ShouldBeShownAsFoil(int cardId, int foilAmountInCollection, int regularAmountInCollection)
		{
			// No owned foil means regular display, whatever the deck holds.
			if(foilAmountInCollection == 0)
				return false;
			
			int foilAmount = ComputeFoilAmount(cardId, foilAmountInCollection);
			// Foil is shown when spare foils remain or when no regular copy is owned. Example:
			// owning 1 foil and 3 regular with 1 foil in the deck leaves 0 spare, so the regular
			// art is shown; with 0 regular it stays foil.
			return foilAmount > 0 || regularAmountInCollection == 0;
		}

		private DeckValidity GetAdditionFeedbackValidity(int cardId, bool isFoil, bool shouldBeDraggable)
		{
			// Draggable cards, or no deck, always report Valid.
			DeckValidity addValidity = DeckValidity.Valid;
			// Compute it only if the card is not draggable
			if (_deck != null && !shouldBeDraggable)
			{
				addValidity = _deck.CheckCardAdditionValidityBasedOnProfile(cardId, isFoil, PlayerCardsList);
				if (addValidity == DeckValidity.TooMuchCards)
				{
					// If we can't add a card to a deck because it has reach its size, we want the feedback
					// to say it's because the player doesn't own any more card (which is technically true).
					CardAlternateRarity rarity = isFoil
						? CardAlternateRarity.Foil
						: CardAlternateRarity.Regular;
					int amountInDeck = _deck.Cards.GetCardQuantity(cardId, rarity);
					int amountInProfile = PlayerCardsList.GetCardQuantity(cardId, rarity);
					// Example: owning 2 regular copies with both already in a full deck reports
					// NotEnoughInCardsCollection; with 1 of the 2 in the deck it stays
					// TooMuchCards.
					if (amountInDeck >= amountInProfile)
					{
						addValidity = DeckValidity.NotEnoughInCardsCollection;
					}
				}
			}

			return addValidity;
		}
        #endregion

		#region Drag Events
        private void ShowCanAddCardText()
        {
            // Needs _deck to be non-null; CardTouchedHandler checks that before calling.
            if(_deck.DeckType == DeckType.Custom)
                _feedbackPanel.Display(Strings.Get(StringID.DECKBUILDER_DESC_HINT_DRAG_N_DROP), true);
        }

        private void ShowCannotAddCardText(int cardId, bool isFoil)
        {
            if (_deck.DeckType == DeckType.Custom)
            {
                string reason;
                DeckValidity addValidity = _deck.CheckCardAdditionValidityBasedOnProfile(cardId, isFoil, PlayerCardsList);

                switch (addValidity)
                {
                    case DeckValidity.NotEnoughInCardsCollection:
                        reason = Strings.Get(StringID.CONTEXTUAL_RULE_DECKBUILDER_ONLY_1_CARD_AVAILABLE);
                        break;
                    case DeckValidity.TooMuchOfTheSameLegendary:
                        reason = Strings.Get(StringID.CONTEXTUAL_RULE_DECKBUILDER_ONE_LEGENDARY_PER_DECK);
                        break;
                    case DeckValidity.TooMuchOfTheSameCard:
                        reason = Strings.Get(StringID.CONTEXTUAL_RULE_DECKBUILDER_ALREADY_2_CARD_IN_DECK);
                        break;
                    case DeckValidity.TooMuchCards:
                        reason = Strings.Get(StringID.CONTEXTUAL_RULE_DECKBUILDER_DECK_FULL);
                        break;
                    default:
                        // Fallback text for results that have no localized message; the warning
                        // names the unhandled value.
                        reason = "Cannot add card";
                        Debug.LogWarningFormat("Cannot add card feedback - {0} Unhandled", addValidity.ToString());
                        break;
                }
                _feedbackPanel.Display(reason, false);
            }
        }
			
        private void CardTouchedHandler(Card2d card2D)
        {
            // Touches outside deck editing show nothing, and only GraphicCard2d instances supply
            // the id and foil flag used here.
            if (_deck != null)
            {
                GraphicCard2d graphicCard2D = card2D as GraphicCard2d;
                if (graphicCard2D != null)
                {
                    if (CouldBeAddedToDeck(graphicCard2D.CardId, graphicCard2D.IsFoil))
                        ShowCanAddCardText();
                    else
                        ShowCannotAddCardText(graphicCard2D.CardId, graphicCard2D.IsFoil);
                }
            }
        }

        private void CardReleasedHandler()
        {
            // Hidden on every release, whether or not a message was shown.
            _feedbackPanel.Hide();
        }
		#endregion
	}
}
