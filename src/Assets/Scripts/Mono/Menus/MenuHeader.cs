/*
 * Controls the menu's top bar. This covers the title, a back button that shows either an icon or a
 * text label, three deck switch buttons (filter, view, show all cards) and an active-filter
 * marker. Callers subscribe to the exposed events and set visibility, state and interactability
 * through the public methods.
 */
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
	public class MenuHeader : MonoBehaviour
	{
		#region INSPECTOR
		[SerializeField]
		private TextMeshProUGUI _title;
		[SerializeField]
		private Button _backButton;
		[SerializeField]
		private SwitchButton _filterButton;
		[SerializeField]
		private SwitchButton _switchViewButton;
		[SerializeField]
		private SwitchButton _showAllCardsButton;
		[SerializeField]
		private GameObject _backButtonIcon;
		[SerializeField]
		private TextMeshProUGUI _backButtonLabel;
		[SerializeField]
		private GameObject _activeFilterIndicator;
		#endregion

		#region PROPERTIES
		public Button.ButtonClickedEvent BackButtonClickedEvent
		{
			get { return _backButton.onClick; }
		}

		/// <summary>
		/// The three switch events are each SwitchButton's OnStateChanged, not a Button onClick,
		/// and they return the underlying event object itself.
		/// </summary>
		public UnityEvent FilterButtonClickedEvent
		{
			get { return _filterButton.OnStateChanged; }
		}

		public UnityEvent SwitchViewButtonClickedEvent
		{
			get { return _switchViewButton.OnStateChanged; }
		}

		public UnityEvent ShowAllCardsButtonClickedEvent
		{
			get { return _showAllCardsButton.OnStateChanged; }
		}

		/// <summary>
		/// Reads the live state of the show-all-cards switch rather than a stored copy.
		/// </summary>
		public bool ShowAllCards
		{
			get { return _showAllCardsButton.IsOn; }
		}
		#endregion

		#region PUBLIC_METHODS
		public void SetTitle(string title)
		{
			_title.text = title;
		}

		public void ActivateDeckButtons(bool on)
		{
			_filterButton.gameObject.SetActive(on);
			_switchViewButton.gameObject.SetActive(on);
			_showAllCardsButton.gameObject.SetActive(on);

			// Showing the deck buttons also resets the filter switch to off. Hiding them leaves
			// every switch state unchanged.
			if(on)
			{
				SetFilterButtonState(false);
			}
		}

		/// <summary>
		/// The two back-button modes exclude each other: each method hides the other element.
		/// </summary>
		public void ActivateIconBackButton()
		{
			_backButtonLabel.gameObject.SetActive(false);
			_backButtonIcon.SetActive(true);
		}

		public void ActivateLabelledBackButton(string label)
		{
			_backButtonIcon.SetActive(false);
			_backButtonLabel.gameObject.SetActive(true);
			// The label text is replaced on each call, and the icon stays hidden until
			// ActivateIconBackButton runs.
			_backButtonLabel.text = label;
		}

		public void SetBackButtonInteractable(bool on)
		{
			_backButton.interactable = on;
		}

		public void SetDeckButtonsInteractable(bool on)
		{
			_filterButton.Interactable = on;
			_switchViewButton.Interactable = on;
			_showAllCardsButton.Interactable = on;
		}

		public void SetFilterButtonState(bool on)
		{
			_filterButton.IsOn = on;
		}

		public void SetSwitchButtonState(bool showMiniCard)
		{
			// The view switch's on state corresponds to showMiniCard being true.
			_switchViewButton.IsOn = showMiniCard;
		}

		public void ActivateActiveFilterIndicator(bool on)
		{
			// Only toggles the marker, independently of the filter switch's own state.
			_activeFilterIndicator.SetActive(on);
		}

		public void SetShowAllCardsState(bool showAllCards)
		{
			_showAllCardsButton.IsOn = showAllCards;
		}
		#endregion
	}
}
