/*
 * Drives the settings panel. Show syncs the music and sound switches with SoundManager and hooks
 * up the switch and button handlers, and Hide removes them again, so Show and Hide need to
 * alternate or handlers would run twice per click. The Facebook switch flips its own state and
 * reports the new value through a private event that outside code joins with the register and
 * unregister methods. The remaining switches are only exposed through properties for other code to
 * wire, and a four-finger touch turns on the cheat flag.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class SettingsBody : RightBody
	{
		[SerializeField]
		private SwitchButton _musicSwitch;
		[SerializeField]
		private SwitchButton _soundSwitch;
		[SerializeField]
		private SwitchButton _uplayConnectionSwitch;
		[SerializeField]
		private UnityEngine.UI.Button _changeNickNameButton;
		[SerializeField]
		private UnityEngine.UI.Button _ContactUsButton;
		[SerializeField]
		private UnityEngine.UI.Button _restorePurchaseButton;
		[SerializeField]
		private SwitchButton _facebookConnectionSwitch;
		[SerializeField]
		private SwitchButton _seasonResetNotifSwitch;
		[SerializeField]
		private SwitchButton _dailyQuestNotifSwitch;
		[SerializeField]
		private SwitchButton _friendRequestNotifSwitch;
		[SerializeField]
		private SwitchButton _newsNotifSwitch;

		/// <summary>
		/// Address passed to the mail client as a mailto link by ContactButtonClickHandler.
		/// </summary>
		string emailID = "beta-feedback@gamestudio.example";

		public SwitchButton UplayConnectionSwitch
		{
			get { return _uplayConnectionSwitch; }
		}

		/// <summary>
		/// Private, so listeners can only be added or removed through the register methods, which
		/// ignore null handlers.
		/// </summary>
		private event UnityAction<bool> FacebookButtonStateChanged;

		public SwitchButton FacebookConnectionSwitch
		{
			get { return _facebookConnectionSwitch; }
		}

		public SwitchButton SeasonResetNotifSwitch
		{
			get { return _seasonResetNotifSwitch; }
		}

		public SwitchButton DailyQuestNotifSwitch
		{
			get { return _dailyQuestNotifSwitch; }
		}

		public SwitchButton FriendRequestNotifSwitch
		{
			get { return _friendRequestNotifSwitch; }
		}

		public SwitchButton NewsNotifSwitch
		{
			get { return _newsNotifSwitch; }
		}

		public UnityEngine.UI.Button.ButtonClickedEvent ChangeNickNameClicked
		{
			get { return _changeNickNameButton.onClick; }
		}

		public void RegisterFacebookButtonStateChangedListener(UnityAction<bool> handler)
		{
			if (handler != null)
			{
				FacebookButtonStateChanged += handler;
			}
		}

		public void UnregisterFacebookButtonStateChangedListener(UnityAction<bool> handler)
		{
			if (handler != null)
			{
				FacebookButtonStateChanged -= handler;
			}
		}

		public void SetFacebookConnect(bool connected)
		{
			_facebookConnectionSwitch.IsOn = connected;
		}

		#region Unity callbacks

		private void Update()
		{
			// Touching the screen with four fingers enables the cheats.
			if (Input.touchCount == 4)
			{
				// Only the frame in which the fourth finger lands counts, so holding four fingers
				// sets the flag once rather than every frame; nothing here sets it back to false.
				if (Input.touches[3].phase == TouchPhase.Began)
				{
					Debug.Log("Cheats are now enabled! You filthy cheater :-)");
					DebugConstants.UseCheat = true;
				}
			}
		}

		public override void Show()
		{
			base.Show();
			// A switch reads on when its channel is not muted.
			_musicSwitch.IsOn = !SoundManager.Instance.IsMusicMuted;
			_soundSwitch.IsOn = !SoundManager.Instance.IsSfxMuted;
			_musicSwitch.OnStateChanged.AddListener(MusicStateChangedHandler);
			_soundSwitch.OnStateChanged.AddListener(SoundStateChangedHandler);
			_ContactUsButton.onClick.AddListener(ContactButtonClickHandler);
			_facebookConnectionSwitch.OnStateChanged.AddListener(FacebookLoginButtonHandler);
			if (_restorePurchaseButton != null)
			{
				_restorePurchaseButton.onClick.AddListener(RestorePurchasesClickHandler);
			}
		}
		
		public override void Hide()
		{
			base.Hide();
			_musicSwitch.OnStateChanged.RemoveListener(MusicStateChangedHandler);
			_soundSwitch.OnStateChanged.RemoveListener(SoundStateChangedHandler);
			_ContactUsButton.onClick.RemoveListener(ContactButtonClickHandler);
			if (_restorePurchaseButton != null)
			{
				_restorePurchaseButton.onClick.RemoveListener(RestorePurchasesClickHandler);
			}
			_facebookConnectionSwitch.OnStateChanged.RemoveListener(FacebookLoginButtonHandler);
		}

		#endregion

		#region Events handling

		private void MusicStateChangedHandler()
		{
			// The handlers toggle the mute state rather than reading the switch, so the two only
			// agree because Show copied the manager's state into the switches first.
			SoundManager.Instance.ToggleMusic();
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
		}

		private void SoundStateChangedHandler()
		{
			SoundManager.Instance.ToggleSfx();
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
		}

		private void ContactButtonClickHandler()
		{
			Application.OpenURL("mailto:" + emailID);
		}

		private void FacebookLoginButtonHandler()
		{
			// The switch is flipped here, and listeners receive the new value, not the old one.
			var newState = !_facebookConnectionSwitch.IsOn;
			_facebookConnectionSwitch.IsOn = newState;
			OnFacebookButtonStateChanged(newState);
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
		}

		private void RestorePurchasesClickHandler()
		{
			InAppPurchasesHandler.Instance.restorePurchases();
		}

		#endregion

		protected virtual void OnFacebookButtonStateChanged(bool wasConnected)
		{
			// Copying the delegate to a local first means a listener removed between the null
			// check and the call can't leave a null to invoke.
			UnityAction<bool> handler = FacebookButtonStateChanged;
			if (handler != null)
			{
				handler(wasConnected);
			}
		}

	}
}
