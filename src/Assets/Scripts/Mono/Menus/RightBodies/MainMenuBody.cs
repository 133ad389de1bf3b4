using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	/// <summary>
	/// The main menu's body: the player's gold, card packs and missions, with their buttons, and the version text
	/// </summary>
	public class MainMenuBody : RightBody
	{
		[SerializeField]
		private Button _missionsButton;
		[SerializeField]
		private Button _cardPackButton;
		[SerializeField]
		private Button _plusCurrencyButton;
		[SerializeField]
		private TextMeshProUGUI _currencyText;
		[SerializeField]
		private TextMeshProUGUI _cardPackCountText;
		[SerializeField]
		private GameObject _newMissionsIndicator;
		[SerializeField]
		private TextMeshProUGUI _newMissionsCountText;
		[SerializeField]
		private TextMeshProUGUI _versionText;

		public Button MissionsButton
		{
			get { return _missionsButton; }
		}

		public Button.ButtonClickedEvent MissionsButtonClickedEvent
		{
			get { return _missionsButton.onClick; }
		}

		public Button.ButtonClickedEvent CardPackButtonClickedEvent
		{
			get { return _cardPackButton.onClick; }
		}

		public Button.ButtonClickedEvent PlusCurrencyButtonClickedEvent
		{
			get { return _plusCurrencyButton.onClick; }
		}

		public void SetVersionText(string text)
		{
			_versionText.text = text;
		}

		public override void Show()
		{
			base.Show();
			Refresh();
		}

		public override void Refresh()
		{
			if (Menu.ClientProfileSession == null || !Menu.ClientProfileSession.LoggedIn)
			{
				return;
			}

			_currencyText.text = Menu.ClientProfileSession.Currency.ToString();

			int cardPackCount = Menu.ClientProfileSession.BoosterCount;
			_cardPackCountText.text = cardPackCount.ToString();
			_cardPackButton.interactable = cardPackCount > 0;

			int newMissionsCount = Menu.ClientProfileSession.NbOfNewMission;
			_newMissionsIndicator.SetActive(newMissionsCount > 0);
			_newMissionsCountText.text = newMissionsCount.ToString();

			_missionsButton.interactable = true;
			_plusCurrencyButton.interactable = true;
		}

		public void OnConnectionLost()
		{
			_missionsButton.interactable = false;
			_cardPackButton.interactable = false;
			_plusCurrencyButton.interactable = false;
		}
	}
}
