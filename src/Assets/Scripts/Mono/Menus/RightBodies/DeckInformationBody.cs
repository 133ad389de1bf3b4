using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	/// <summary>
	/// Information on the deck being edited: name, class, cards count and validity; rename and delete buttons
	/// </summary>
	public class DeckInformationBody : RightBody
	{
		[SerializeField]
		private TextMeshProUGUI _deckNameText;
		[SerializeField]
		private TextMeshProUGUI _classNameText;
		[SerializeField]
		private TextMeshProUGUI _cardsCountText;
		[SerializeField]
		private GameObject _invalidDeckIndicator;
		[SerializeField]
		private Button _renameDeckButton;
		[SerializeField]
		private Button _deleteDeckButton;

		private DeckHolder _deck;

		public Button.ButtonClickedEvent RenameDeckButtonClickedEvent
		{
			get { return _renameDeckButton.onClick; }
		}

		public Button.ButtonClickedEvent DeleteDeckButtonClickedEvent
		{
			get { return _deleteDeckButton.onClick; }
		}

		public DeckHolder Deck
		{
			get { return _deck; }
		}

		public void SetDeck(DeckHolder deck)
		{
			_deck = deck;
			Refresh();
		}

		public void UpdateDeckName()
		{
			if (_deck != null)
			{
				_deckNameText.text = _deck.DisplayedName;
			}
		}

		public override void Refresh()
		{
			if (_deck == null)
			{
				return;
			}

			UpdateDeckName();
			_classNameText.text = Strings.GetCharacterClassLocalizedName(_deck.Class);
			_cardsCountText.text = _deck.Cards.Count().ToString();

			bool isCustom = _deck.DeckType == DeckType.Custom;
			_renameDeckButton.gameObject.SetActive(isCustom);
			_deleteDeckButton.gameObject.SetActive(isCustom);

			if (_invalidDeckIndicator != null)
			{
				_invalidDeckIndicator.SetActive(Menu.ClientProfileSession.ComputeDeckValidity(_deck) != DeckValidity.Valid);
			}
		}
	}
}
