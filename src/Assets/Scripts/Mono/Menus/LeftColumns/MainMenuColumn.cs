/*
 * Main menu column with the player name, VIP timer and buttons for play, shop, deck builder,
 * locker, settings, account sync and privacy terms. Other code subscribes to the exposed onClick
 * events. The column itself handles only the privacy terms button, whose listener is added in Show
 * and removed in Hide. Show also sets the nickname background and sync button visibility from the
 * profile and the session, while the Enable and Disable methods lock the buttons, leaving play or
 * shop usable with a glow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class MainMenuColumn : LeftColumn
	{
		#region UnityEditor variables
		[SerializeField] private TextMeshProUGUI _playerName;
		//BUTTONS
		[SerializeField] private Button _syncAccountButton;

		[SerializeField] private Button _playButton;
		[SerializeField] private Button _shopButton;
		[SerializeField] private Button _deckbuilderButton;
		[SerializeField] private Button _LockerButton;
		[SerializeField] private Button _settingsButton;
		[SerializeField] private Button _privacyTermsButton;

		[SerializeField] private GameObject _playButtonGlow;
		[SerializeField] private GameObject _shopButtonGlow;


		[SerializeField] private GameObject _vipNickBG;
		[SerializeField] private GameObject _classicNickBG;
		[SerializeField] private GameObject _syncAccountClassicBack;

		[SerializeField] private TextMeshProUGUI _vipTimer;

		#endregion


		#region Unity callbacks

		public override void Show()
		{
			base.Show();
			_privacyTermsButton.onClick.AddListener(PrivacyTermsButtonHandler);

			// VIP profiles get the VIP nickname background and others the classic one; exactly one
			// of the two is active.
			bool isVip = Menu.ClientProfileSession.Profile.IsVIP;
			if (isVip)
			{
				_classicNickBG.SetActive(false);
				_vipNickBG.SetActive(true);
			}
			else
			{
				_classicNickBG.SetActive(true);
				_vipNickBG.SetActive(false);
			}

			// The sync button shows only for anonymous sessions, and its classic backing only when
			// the player is also not VIP.
			bool isAnonymous = NetworkClasses.VallaraSession.MainInstance.IsAnonymous;
			_syncAccountButton.gameObject.SetActive(isAnonymous);
			_syncAccountClassicBack.SetActive(isAnonymous && !isVip);
		}

		public override void Hide()
		{
			base.Hide();
			_privacyTermsButton.onClick.RemoveListener(PrivacyTermsButtonHandler);
		}

		#endregion

		private void PrivacyTermsButtonHandler()
		{
			// Application.OpenURL opens the fixed legal page outside the game.
			Application.OpenURL("http://legal.example/");
		}

		#region Public API

		public Button PlayButton
		{
			get { return _playButton; }
		}

		public Button ShopButton
		{
			get { return _shopButton; }
		}

		public Button.ButtonClickedEvent SynAccountButtonClickedEvent
		{
			get { return _syncAccountButton.onClick; }
		}

		public Button.ButtonClickedEvent PlayButtonClickedEvent
		{
			get { return _playButton.onClick; }
		}

		public Button.ButtonClickedEvent ShopButtonClickedEvent
		{
			get { return _shopButton.onClick; }
		}

		public Button.ButtonClickedEvent DeckbuilderButtonClickedEvent
		{
			get { return _deckbuilderButton.onClick; }
		}

		public Button.ButtonClickedEvent LockerButtonClickedEvent
		{
			get { return _LockerButton.onClick; }
		}

		public Button.ButtonClickedEvent SettingsButtonClickedEvent
		{
			get { return _settingsButton.onClick; }
		}

		public void SetPlayerName(string playerName)
		{
			_playerName.text = playerName;
		}


		public void SetVipTimer(string text)
		{
			_vipTimer.text = text;
		}

		/// <summary>
		/// EnableAllButtons(false) must run first because it also turns off both glows; only after
		/// it is the play button re-enabled and its glow shown.
		/// </summary>
		public void DisableAllButtonsButPlay()
		{
			EnableAllButtons(false);
			_playButton.interactable = true;
			_playButtonGlow.SetActive(true);
		}

		public void DisableAllButtonsButShop()
		{
			EnableAllButtons(false);
			_shopButton.interactable = true;
			_shopButtonGlow.SetActive(true);
		}

		/// <summary>
		/// Sets every button, privacy terms included, to the same state and always hides both
		/// glows, so enabling all buttons also ends a highlighted play or shop step.
		/// </summary>
		public void EnableAllButtons(bool on)
		{
			_syncAccountButton.interactable = on;
			_playButton.interactable = on;
			_shopButton.interactable = on;
			_deckbuilderButton.interactable = on;
			_LockerButton.interactable = on;
			_settingsButton.interactable = on;
			_privacyTermsButton.interactable = on;
			_playButtonGlow.SetActive(false);
			_shopButtonGlow.SetActive(false);
		}
		#endregion
	}
}
