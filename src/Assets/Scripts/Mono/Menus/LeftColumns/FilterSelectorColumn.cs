/*
 * Left column of filter controls for the card list: a name field with its button, one switch per
 * mana cost, four card type switches and a clear button. It turns those UI inputs into its own
 * events, NameFiltered, ManaFiltered, CardTypeFiltered and FilterCleared, which are created in
 * Awake and which other code subscribes to. Show wires the handlers and Hide removes them, so the
 * two calls must alternate; a second Show without Hide registers every handler twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Mono.Menus.Components;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	/// <summary>
	/// These typed UnityEvent subclasses let the column raise events that carry the filter value:
	/// the name text, a mana cost with its on state, or a card type with its on state.
	/// </summary>
	public class FilterByNameEvent : UnityEvent<string> { }

	public class FilterByManaEvent : UnityEvent<int, bool> { }

	public class FilterByCardTypeEvent : UnityEvent<CardType, bool> { }

	public class FilterSelectorColumn : LeftColumn
	{

		#region UnityEditor variables

		[SerializeField] private Button _clearButton;

		//FILTERS
		[SerializeField] private Button _filterByNameButton;
		//name
		[SerializeField] private InputField _nameInputField;

		//mana
		[SerializeField] private SwitchButton[] _manaButtons;

		//type
		[SerializeField] private SwitchButton _weaponButton;
		[SerializeField] private SwitchButton _stanceButton;
		[SerializeField] private SwitchButton _itemButton;
		[SerializeField] private SwitchButton _specialButton;
		#endregion

		#region LeftColumn implementation
		public FilterByNameEvent NameFiltered { get; private set; }
		public FilterByManaEvent ManaFiltered { get; private set; }
		public FilterByCardTypeEvent CardTypeFiltered { get; private set; }

		public UnityEvent FilterCleared { get; private set; }
		#endregion

		#region Unity callbacks
		void Awake()
		{
			NameFiltered = new FilterByNameEvent();
			ManaFiltered = new FilterByManaEvent();
			CardTypeFiltered = new FilterByCardTypeEvent();
			FilterCleared = new UnityEvent();
		}

		public override void Show()
		{
			base.Show();
			_clearButton.onClick.AddListener(ClearButtonHandler);
			_filterByNameButton.onClick.AddListener(FilterByNameButtonHandler);
			for (int i = 0; i < _manaButtons.Length; i++)
			{
				// Copies the loop index so each listener keeps its own mana cost; a for loop
				// variable is shared by every lambda and would read as _manaButtons.Length after
				// the loop. A switch's index in _manaButtons is the mana cost it filters.
				int manaCost = i;
				_manaButtons[i].OnStateChanged.AddListener(() => { ManaButtonHandler(manaCost); });
			}
			_weaponButton.OnStateChanged.AddListener(() => { CardTypeButtonHandler(CardType.Weapon); });
			_stanceButton.OnStateChanged.AddListener(() => { CardTypeButtonHandler(CardType.Stance); });
			_itemButton.OnStateChanged.AddListener(() => { CardTypeButtonHandler(CardType.Item); });
			// The special button filters by CardType.Colorless.
			_specialButton.OnStateChanged.AddListener(() => { CardTypeButtonHandler(CardType.Colorless); });
		}

		public override void Hide()
		{
			base.Hide();
			_filterByNameButton.onClick.RemoveListener(FilterByNameButtonHandler);
			// RemoveAllListeners also drops listeners that other code put on these buttons and
			// switches. The name button, by contrast, removes only its own handler.
			_clearButton.onClick.RemoveAllListeners();
			for (int i = 0; i < _manaButtons.Length; i++)
			{
				_manaButtons[i].OnStateChanged.RemoveAllListeners();
			}
			_weaponButton.OnStateChanged.RemoveAllListeners();
			_stanceButton.OnStateChanged.RemoveAllListeners();
			_itemButton.OnStateChanged.RemoveAllListeners();
			_specialButton.OnStateChanged.RemoveAllListeners();
		}

		#endregion

		/// <summary>
		/// Resets the inputs to their empty state without raising the filter events itself.
		/// </summary>
		public void ClearDisplayedFilters()
		{
			_nameInputField.text = string.Empty;

			foreach (SwitchButton manaButton in _manaButtons)
			{
				manaButton.IsOn = false;
			}

			_weaponButton.IsOn = false;
			_stanceButton.IsOn = false;
			_itemButton.IsOn = false;
			_specialButton.IsOn = false;
		}

		#region Private methods

		/// <summary>
		/// Returns null for a cost past the last switch.
		/// </summary>
		private SwitchButton GetManaSwitch(int mana)
		{
			if (mana < _manaButtons.Length)
			{
				return _manaButtons[mana];
			}
			
			return null;
		}

		/// <summary>
		/// Maps a card type to its switch; any type other than the four filtered ones logs an error
		/// and gives null.
		/// </summary>
		private SwitchButton GetCardTypeSwitch(CardType cardType)
		{
			switch (cardType)
			{
				case CardType.Weapon:
					return _weaponButton;
				case CardType.Stance:
					return _stanceButton;
				case CardType.Item:
					return _itemButton;
				case CardType.Colorless:
					return _specialButton;
				default:
					Debug.LogErrorFormat("Filter - Cannot filter by {0} card", cardType.ToString());
					return null;
			}
		}

		private void ClearButtonHandler()
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
			ClearDisplayedFilters();
			FilterCleared.Invoke();
		}

		private void FilterByNameButtonHandler()
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
			NameFiltered.Invoke(_nameInputField.text);

		}

		private void ManaButtonHandler(int manaCost)
		{
			SwitchButton manaSwitch = GetManaSwitch(manaCost);
			// The switch's IsOn, read when it reports a change, picks the highlight or unlight
			// sound and is passed on as the filter state.
			SoundManager.Instance.PlaySound(manaSwitch.IsOn ? GameSound.DeckBuilderSearchCristalHighlight : GameSound.DeckBuilderSearchCristalUnlight);
			ManaFiltered.Invoke(manaCost, manaSwitch.IsOn);
		}

		private void CardTypeButtonHandler(CardType cardType)
		{
			SwitchButton cardTypeSwitch = GetCardTypeSwitch(cardType);
			SoundManager.Instance.PlaySound(cardTypeSwitch.IsOn ? GameSound.DeckBuilderSearchTypeHighlight : GameSound.DeckBuilderSearchTypeUnlight);
			CardTypeFiltered.Invoke(cardType, cardTypeSwitch.IsOn);
		}

		#endregion
	}
}
