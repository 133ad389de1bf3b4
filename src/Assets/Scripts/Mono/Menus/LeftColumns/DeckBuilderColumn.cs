/*
 * Shows the deck being edited as a scrollable list of mini card labels, one per card id, beside
 * the class portrait, move value, deck name and card count. SetDeck must run first, because it
 * stores the DeckHolder that every other method reads, and it then rebuilds the list sorted by
 * mana cost and type. AddCardToDeck and RemoveCardFromDeck change the deck, then create, update or
 * hide the matching label and refresh the count. Labels are pooled as children of the scroll
 * content: the ones tracked in _miniCardLabels come first in child order, and spare ones come
 * after them, inactive.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class DeckBuilderColumn : LeftColumn
	{
		#region UnityEditor variables

		[SerializeField] private UnityEngine.UI.Image _classAvatarImage;
		[SerializeField] private TextMeshProUGUI _deckNameText;
		[SerializeField] private TextMeshProUGUI _moveValueText;
		[SerializeField] private TextMeshProUGUI _cardsCountText;
		[SerializeField] private SwitchButton _viewDeckInfoButton;

		#endregion

		#region C# Variables
		/// <summary>
		/// Maps a card id to its visible label; its Count is also the child index of the next
		/// pooled label to reuse.
		/// </summary>
		private readonly Dictionary<int, MiniCardLabel> _miniCardLabels = new Dictionary<int, MiniCardLabel>();

		private DeckHolder _deck;
		private ScrollableCardDragHandler _scrollableCardDragHandler;

		private MiniCardLabel _miniCardLabelPrefab;

		#endregion

		#region LeftColumn implementation
		
		public UnityAction<int, Card2d.FromType> MiniCardLabelTouchedAction { get; set; }

		public DeckHolder Deck
		{
			get { return _deck; }
		}

		public UnityEvent ViewDeckInfoButtonClickedEvent
		{
			get { return _viewDeckInfoButton.OnStateChanged; }
		}

		public bool ViewDeckInfoButtonOn
		{
			get
			{
				return _viewDeckInfoButton.IsOn;
			}
			set { _viewDeckInfoButton.IsOn = value; }
		}

		#endregion

		#region Unity callbacks

		private void Awake()
		{
			_scrollableCardDragHandler = GetComponent<ScrollableCardDragHandler>();
			_miniCardLabelPrefab = AssetLoadingUtilities.LoadMenuPrefab<MiniCardLabel>(EMenuPrefab.MiniCardLabel);

			ViewDeckInfoButtonOn = false; 
		}

		#endregion

		#region Public API

		/// <summary>
		/// The deck must be stored before the calls below, since all of them read _deck.
		/// </summary>
		public void SetDeck(DeckHolder deck)
		{
			_deck = deck;

			SetClassInfo(deck.Class);
			UpdateDeckNameText();
			LoadMiniCardsLabels();

		}

		/// <summary>
		/// Forgets the deck and the id-to-label mapping only; the label objects stay as children of
		/// the scroll content and are reused by the next load.
		/// </summary>
		public void ClearDeck()
		{
			_deck = null;
			_miniCardLabels.Clear();
		}

		public void AddCardToDeck(int cardId, bool isFoil)
		{
			// AlternateRarity turns the foil flag into the rarity the deck stores. A quantity of 1
			// afterwards means this is the first copy of the id, so a new label is needed;
			// otherwise the existing label only changes its amount and foil look.
			_deck.AddCard(cardId, CardsCollection.AlternateRarity(isFoil));
			int amount = _deck.Cards.GetCardQuantity(cardId);

			if (amount == 1)
			{
				AddMiniCardLabel(cardId, isFoil, 1);
				// The new label takes the first free child slot after the active ones, so it must
				// be moved to its sorted place.
				UpdateMiniCardLabelSiblingIndex(cardId);
			}
			else
			{
				UpdateMiniCardLabelAmount(cardId);
			}

			MiniCardLabel labelCard = FindMiniCardLabel(cardId);

			// Scrolls so the added or updated label is in view.
			if (labelCard != null)
				SetScrollRectCenterToTransform(labelCard.transform);


			UpdateCardsCountText();
		}

		public void RemoveCardFromDeck(int cardId, bool isFoil)
		{
			// When the last copy goes, the label is hidden and returned to the pool; otherwise its
			// amount and foil look are refreshed.
			_deck.RemoveCard(cardId, CardsCollection.AlternateRarity(isFoil));

			int amount = _deck.Cards.GetCardQuantity(cardId);

			if (amount > 0)
			{
				UpdateMiniCardLabelAmount(cardId);
			}
			else
			{
				RemoveMiniCardLabel(cardId);
			}

			UpdateCardsCountText();
		}

		public void UpdateDeckNameText()
		{
			_deckNameText.text = _deck.DisplayedName;
		}

		private void UpdateCardsCountText()
		{
			// The first format argument is the number of cards the deck holds; the second is a
			// fixed 20.
			_cardsCountText.text = Strings.GetFormat(StringID.DECKBUILDER_SCREEN_CARDSCOUNT, _deck.Cards.Count(), 20.ToString());
		}

		public void SetViewDeckInfoBtnInteractable(bool on)
		{
			_viewDeckInfoButton.Interactable = on;
		}

		/// <summary>
		/// Runs over every child, active or not, and expects each to carry a MiniCardLabel.
		/// </summary>
		public void ClearMiniCards()
		{
			for (int i = 0; i < ScrollRectContent.childCount; i++)
			{
				Transform miniCardLabel = ScrollRectContent.GetChild(i);
				if (miniCardLabel != null)
				{
					MiniCardLabel label = miniCardLabel.GetComponent<MiniCardLabel>();
					label.ClearMiniCard();
				}
			}
		}

		#endregion

		#region Private methods

		private void SetClassInfo(CharacterClassType classType)
		{
			_classAvatarImage.sprite = GraphicDataBank.Instance.CharacterAvatarsPortraits.FindDeckBuilderAvatarPortrait(classType);

			// Of the class data, only the speed is shown, in the move value text.
			CharacterClass characterClass = Globals.CharacterClassesDatabase.GetCharacterClass(classType);
			SetCharacteristics(characterClass.Speed);
		}

		private void SetCharacteristics(int moveValue)
		{
			_moveValueText.text = moveValue.ToString();
		}

		private void LoadMiniCardsLabels()
		{
			_miniCardLabels.Clear();
			// Distinct drops repeated entries, then cards are ordered by mana cost and, at equal
			// cost, by card type, which is the same order UpdateMiniCardLabelSiblingIndex keeps
			// when a card is added later.
			IEnumerable<CollectedCard> sortedFilteredCards = _deck.Cards.AllUniqueCards.Distinct().OrderBy(c => c.Infos.ManaCost).ThenBy(c => c.Infos.Type);
			
			foreach (CollectedCard card in sortedFilteredCards)
			{
				// A card id can appear once as foil and once as normal. The normal entry is
				// skipped whenever a foil copy exists, so the foil entry makes the single label
				// for that id, with the quantity from the one-argument GetCardQuantity. Example:
				// two normal copies and one foil give a foil count of 1, so only the foil entry
				// adds a label. This also keeps Dictionary.Add from getting the same id from both
				// entries.
				int cardCount = _deck.Cards.GetCardQuantity(card.CardId, CardAlternateRarity.Foil);
				if (card.IsFoil || cardCount == 0)
				{
					AddMiniCardLabel(card.CardId, card.IsFoil, _deck.Cards.GetCardQuantity(card.CardId));
				}
			}

			UpdateCardsCountText();
			// Hides pooled labels left over from a larger previous deck.
			DeactivateUselessMiniCardLabels();
			SetScrollRectPositionToTop();
		}

		private void AddMiniCardLabel(int cardId, bool isFoil, int amount)
		{
			MiniCardLabel miniCardLabel = GetOrInstantiateMiniCardLabel();

			miniCardLabel.gameObject.SetActive(true);
			miniCardLabel.Initialize(cardId, isFoil);
			miniCardLabel.SetAmount(amount);
			// Labels can be dragged only when the deck type is Custom.
			_scrollableCardDragHandler.SetDraggableCard(miniCardLabel.gameObject, _deck.DeckType == DeckType.Custom);
			// Dictionary.Add throws if the id already has a label.
			_miniCardLabels.Add(cardId, miniCardLabel);
		}

		private void UpdateMiniCardLabelAmount(int cardId)
		{
			MiniCardLabel miniCardLabel = FindMiniCardLabel(cardId);
			if (miniCardLabel != null)
			{
				// The label looks foil while at least one foil copy of the id remains in the deck.
				bool isFoil = _deck.Cards.Contains(cardId, CardAlternateRarity.Foil);
				miniCardLabel.SetIsFoil(isFoil);

				int cardAmount = _deck.Cards.GetCardQuantity(cardId);
				miniCardLabel.SetAmount(cardAmount);
			}
		}

		/// <summary>
		/// Walks the active labels in child order. The new label goes into the slot of the first
		/// one that costs more mana, or that costs the same with a type greater than or equal to
		/// this one. Otherwise it goes into the slot after the last cheaper or equal label.
		/// Example: costs 1, 2 and 4 with a new card of cost 3 end at index 2, before the 4.
		/// </summary>
		private void UpdateMiniCardLabelSiblingIndex(int cardId)
		{
			MiniCardLabel miniCardLabel = FindMiniCardLabel(cardId);
			if (miniCardLabel == null)
				return;

			int newIndex = 0;

			int manaCost = miniCardLabel.CardInfo.ManaCost;
			CardType type = miniCardLabel.CardInfo.Type;
			
			// GetComponentsInChildren without includeInactive returns only active labels, so
			// hidden pooled labels do not affect the index.
			foreach (var miniCardLabel2 in ScrollRectContent.GetComponentsInChildren<MiniCardLabel>())
			{
				if (miniCardLabel2 == miniCardLabel)
					continue;

				if (manaCost >= miniCardLabel2.CardInfo.ManaCost)
				{
					if (manaCost == miniCardLabel2.CardInfo.ManaCost && type <= miniCardLabel2.CardInfo.Type)
					{
						newIndex = miniCardLabel2.transform.GetSiblingIndex();
						break;
					}
						
					newIndex = miniCardLabel2.transform.GetSiblingIndex() + 1;
				}
				else
				{
					newIndex = miniCardLabel2.transform.GetSiblingIndex();
					break;
				}
			}
			miniCardLabel.transform.SetSiblingIndex(newIndex);
		}

		private void RemoveMiniCardLabel(int cardId)
		{
			MiniCardLabel miniCardLabel = FindMiniCardLabel(cardId);
			if (miniCardLabel != null)
			{
				_miniCardLabels.Remove(cardId);
				miniCardLabel.ClearMiniCard();
				// Moving the label last and deactivating it keeps tracked labels in the first
				// children, which GetOrInstantiateMiniCardLabel depends on.
				miniCardLabel.transform.SetAsLastSibling();
				miniCardLabel.gameObject.SetActive(false);
			}
		}

		private MiniCardLabel GetOrInstantiateMiniCardLabel()
		{
			MiniCardLabel miniCardLabel;
			// When every child is already tracked, a new label is made from the prefab. Otherwise
			// the child at index Count is the first untracked one and is reused.
			if (_miniCardLabels.Count >= ScrollRectContent.childCount)
			{
				miniCardLabel = Instantiate(_miniCardLabelPrefab);
				miniCardLabel.SetFromType(Card2d.FromType.Deck);
				miniCardLabel.transform.localScale = Vector3.one;
				_scrollableCardDragHandler.InitDraggableCard(miniCardLabel.gameObject);
				AddElementToScrollRect(miniCardLabel.transform);
			}
			else
			{
				miniCardLabel = ScrollRectContent.GetChild(_miniCardLabels.Count).GetComponent<MiniCardLabel>();
			}
			return miniCardLabel;
		}

		private MiniCardLabel FindMiniCardLabel(int cardId)
		{
			if (_miniCardLabels.ContainsKey(cardId))
			{
				return _miniCardLabels[cardId];
			}
			return null;
		}

		private void DeactivateUselessMiniCardLabels()
		{
			if (_miniCardLabels.Count < ScrollRectContent.childCount)
			{
				for (int i = _miniCardLabels.Count; i < ScrollRectContent.childCount; i++)
				{
					ScrollRectContent.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		#endregion
	}
}
