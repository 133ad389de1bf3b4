/*
 * Manages the login form's visible states: which sign-in buttons appear on mobile versus other
 * platforms, the connecting indicator, error display and field reset. MigrationMode's setter
 * rebuilds the button layout, and Awake sets it to false so the non-migration layout applies
 * first. Login, error and logout calls move the panel in and out of the connecting state through
 * SetConnecting. Show pushes and Hide pops an Android back-key listener, so the two calls must
 * stay paired.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
	public class LoginPanel : UIBase
	{
		public TextMeshProUGUI TitleText;
		public InputField UsernameField;
		public InputField PasswordField;
		public TextMeshProUGUI ErrorText;
		public TextMeshProUGUI ConnectingText;
		public TextMeshProUGUI SignUpAdviceText;
		public Button LoginButton;
		public Button CloseButton;
		public Button UplayButton;
		public Button FacebookButton;

		public bool UseAutoLoginWithFacebookOnly;

		private bool _migrationMode;

		public string UsernameFieldContent
		{
			get { return UsernameField.text; }
			set { UsernameField.text = value; }
		}

		public string PasswordFieldContent
		{
			get { return PasswordField.text; }
			set { PasswordField.text = value; }
		}

		public bool MigrationMode
		{
			get
			{
				return _migrationMode;
			}

			set
			{
				_migrationMode = value;
				// Resets the fields, indicator, title and button interactability before the
				// buttons are rearranged.
				SetConnecting(false);

				// On mobile both modes produce the same layout. Off mobile, migration mode
				// additionally shows the close button and sign-up advice.
				if(_migrationMode)
				{
					if(Globals.IsRunningOnMobile())
					{
						UplayButton.gameObject.SetActive(true);
						FacebookButton.gameObject.SetActive(true);
						LoginButton.gameObject.SetActive(false);
					}
					else
					{
						UplayButton.gameObject.SetActive(false);
						FacebookButton.gameObject.SetActive(false);
						LoginButton.gameObject.SetActive(true);
					}

					CloseButton.gameObject.SetActive(true);
					SignUpAdviceText.gameObject.SetActive(true);

				}
				else
				{
					if(Globals.IsRunningOnMobile())
					{
						UplayButton.gameObject.SetActive(true);
						FacebookButton.gameObject.SetActive(true);
						LoginButton.gameObject.SetActive(false);
						CloseButton.gameObject.SetActive(true);
						SignUpAdviceText.gameObject.SetActive(true);
					}
					else
					{
						UplayButton.gameObject.SetActive(false);
						FacebookButton.gameObject.SetActive(false);
						LoginButton.gameObject.SetActive(true);
						CloseButton.gameObject.SetActive(false);
						SignUpAdviceText.gameObject.SetActive(false);
					}
				}
			}
		}

		#region UNITY_METHODS
		private void Awake()
		{
			ConnectingText.gameObject.SetActive(false);
			ErrorText.gameObject.SetActive(false);

			// Any value set in the inspector is overwritten with false here.
			UseAutoLoginWithFacebookOnly = false;
			this.MigrationMode = false;

			// Only the first Canvas found on this object or its children gets the scaler. If there
			// is none, the step is skipped.
			var canvas = GetComponentInChildren<Canvas>();
			if(canvas != null)
			{
				canvas.EnableBestCanvasScaler();
			}
		}

		private void Start()
		{
			SetupTitle();
		}
		#endregion

		public void DisplayErrorMessage(string errorMessage)
		{
			Debug.LogError("Login error: " + errorMessage);
			
			ErrorText.gameObject.SetActive(true);
			ErrorText.text = errorMessage;
			SetConnecting(false);
		}

		/// <summary>
		/// Enters the connecting state and hides any earlier error. DisplayErrorMessage reverses
		/// this by leaving the connecting state and showing the message.
		/// </summary>
		public void OnLoginPlayer()
		{
			SetConnecting(true);
			ErrorText.gameObject.SetActive(false);
		}

		public void OnLogoutPlayer(bool resetForm)
		{
			SetConnecting(false);

			// Fields are cleared only when resetForm is true. Otherwise the typed values stay.
			if (resetForm)
			{
				UsernameFieldContent = string.Empty;
				PasswordFieldContent = string.Empty;
			}
		}

		public override void Show()
		{
			base.Show();

			// The listener replays a close-button click, so the back key runs whatever listeners
			// CloseButton has.
			MsdkHandler.Instance.PushAndroidBackKeyListner(CloseButton.onClick.Invoke);
			MsdkHandler.Instance.EnableAndroidBackKey();
		}

		public override void Hide()
		{
			base.Hide();
			// Pops without checking which listener is on top, so this matches Show's push only if
			// calls stay paired.
			MsdkHandler.Instance.PopAndroidBackKeyListner();
		}

		private void SetupTitle()
		{
			TitleText.text = Strings.Get(StringID.LOGIN_SCREEN_TITLE2);
		}

		private void SetConnecting(bool on)
		{
			// Field visibility depends only on platform, not on the flag: the fields are hidden on
			// mobile and shown elsewhere.
			if(Globals.IsRunningOnMobile())
			{
				UsernameField.gameObject.SetActive(false);
				PasswordField.gameObject.SetActive(false);
			}
			else
			{
				UsernameField.gameObject.SetActive(true);
				PasswordField.gameObject.SetActive(true);
			}

			ConnectingText.gameObject.SetActive(on);
			// All four buttons are locked while connecting. The title is reapplied on every call.
			UplayButton.interactable = !on;
			FacebookButton.interactable = !on;
			LoginButton.interactable = !on;
			CloseButton.interactable = !on;
			SetupTitle();
		}
	}
}
