/*
 * Shows a modal popup built from a prefab loaded from Resources, with zero, one or two buttons
 * chosen by EPopupType, and ties its lifetime to the Android back key through MsdkHandler. The
 * static helpers instantiate and fill the popup. Display sets the texts, the buttons and the
 * back-key behavior, and a click on either button ends in Revoke, which destroys the object. A
 * static counter, raised in Awake and lowered in OnDestroy, lets listeners learn when the last
 * live popup is gone.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Menus.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class GenericPopup : BasicPopup
    {
		private const string PopupPrefabName = "GenericPopup";


		#region DESIGN
		[SerializeField]
		private TextMeshProUGUI _title;
		[SerializeField]
		private TextMeshProUGUI _content;
		[SerializeField]
		private Button _dismissButton;
		[SerializeField]
		private TextMeshProUGUI _dismissText;
		[SerializeField]
		private Button _confirmButton;
		[SerializeField]
		private TextMeshProUGUI _confirmText;
		[SerializeField]
		private GameObject _confirmButtonGlow;
		#endregion


		#region GETTERS/SETTERS
		public Button ConfirmButton
		{
			get{ return _confirmButton; }
		}
		#endregion


		/// <summary>
		/// Shared by all popups: Awake increments it and OnDestroy decrements it, and when it
		/// returns to 0 the event below fires.
		/// </summary>
		private static int _instancesCount = 0;
		private static UnityEvent _lastPopupKilledEvent = new UnityEvent();

		#region UNITY CALLBACKS
		protected override void Awake()
		{
			base.Awake();

			Canvas canvas = GetComponentInChildren<Canvas>();
			if( canvas != null )
			{
				canvas.EnableBestCanvasScaler();
			}

			OnPopupSpawned();
		}

		private void OnEnable()
		{
			// Both buttons close the popup. Callbacks from SetDismissAction or SetConfirmAction
			// are added after these, and because Destroy is deferred to the end of the frame they
			// still run on the same click.
			_dismissButton.onClick.AddListener(this.Revoke);
			_confirmButton.onClick.AddListener(this.Revoke);
		}

		private void OnDestroy()
		{
			OnPopupDestroyed();
		}
		#endregion


		public void Display( string title, string content, EPopupType popupType)
		{
			if(_title != null)
			{
				_title.text = title;
			}

			_content.text = content;

			ActivateButtons(popupType);

			Display();

			// Back-key handling depends on the type. Info pops the current listener and disables
			// the key, so the popup cannot be backed out of. Confirm swaps the top listener for a
			// press of the dismiss button. Alert leaves the listener stack unchanged.
			if (EPopupType.Info == popupType)
			{
				MsdkHandler.Instance.PopAndroidBackKeyListner();
				MsdkHandler.Instance.DisableAndroidBackKey();
			}
			else if (EPopupType.Confirm == popupType)
			{
				MsdkHandler.Instance.PopAndroidBackKeyListner();
				MsdkHandler.Instance.PushAndroidBackKeyListner(_dismissButton.onClick.Invoke);
			}
		}


		public override void Revoke()
		{
			// Both buttons are inactive only for Info popups, whose Display popped a listener and
			// disabled the key. Here a listener is pushed back, and the key is re-enabled unless
			// onboarding is running.
			if (!_dismissButton.IsActive() && !_confirmButton.IsActive())
			{
				MsdkHandler.Instance.PushAndroidBackKeyListner(Revoke);
				if (!Menu.OnBoardingActive())
				{
					MsdkHandler.Instance.EnableAndroidBackKey();
				}
			}

			base.Revoke();
			this.gameObject.RemoveGraphicAssetsReferences();
			// Base Revoke runs first, then asset references are dropped, then the object is
			// destroyed, which triggers OnDestroy and the counter update.
			Destroy(this.gameObject);
		}


        private void ActivateButtons(EPopupType popupType)
        {
            switch (popupType)
            {
                case EPopupType.Info:
                    _dismissButton.gameObject.SetActive(false);
                    _confirmButton.gameObject.SetActive(false);
                    break;
                case EPopupType.Alert:
                    _dismissButton.gameObject.SetActive(true);
                    _confirmButton.gameObject.SetActive(false);
                    break;
                case EPopupType.Confirm:
                    _dismissButton.gameObject.SetActive(true);
                    _confirmButton.gameObject.SetActive(true);
                    break;
                // Any other type leaves both buttons in whatever state the prefab had.
                default:
                    Debug.LogWarningFormat("GenericPopup - {0} popup is not handled!", popupType.ToString());
                    break;
            }
        }


        /// <summary>
        /// The callback is added without replacing earlier ones, so calling this twice makes one
        /// click run both callbacks. A null callback only changes the label.
        /// </summary>
        public void SetDismissAction(UnityAction callback, string label)
        {
            if(callback != null)
            {
                _dismissButton.onClick.AddListener(callback);
            }
            SetDismissText(label);
        }

        public void SetDismissText(string label)
        {
            _dismissText.text = label;
        }

        public void EnableDismissButton(bool on)
        {
            _dismissButton.interactable = on;
        }

        public void SetConfirmAction(UnityAction callback, string label)
        {
            if(callback != null)
            {
                _confirmButton.onClick.AddListener(callback);
            }
            _confirmText.text = label;
        }

        public void ActivateConfirmButtonGlow()
        {
            _confirmButtonGlow.SetActive(true);
        }


        #region STATIC METHODS
        /// <summary>
        /// Returns null and logs an error when the prefab is missing, so callers must check the
        /// result. Display runs right after instantiation, after Awake and OnEnable have registered
        /// the counter and the button listeners.
        /// </summary>
        public static GenericPopup OpenPopup(string title, string content, EPopupType popupType)
		{
            GenericPopup genericPopup = null;

			GenericPopup popupPrefab = Resources.Load<GenericPopup>(PopupPrefabName);
			if( popupPrefab != null )
			{
				genericPopup = GameObject.Instantiate<GenericPopup>(popupPrefab);
			    genericPopup.Display(title, content, popupType);
			}
			else
			{
				Debug.LogErrorFormat("GenericPopup - Cannot find prefab {0} in Resources folder!", PopupPrefabName);
			}

            return genericPopup;
        }

        public static GenericPopup OpenWaitingPopup(string waitingText)
        {
            return OpenPopup(Strings.Get(StringID.GENERAL_TITLE_PLEASE_WAIT), waitingText, EPopupType.Info);
        }

        public static GenericPopup OpenProcessingPopup()
        {
            return OpenWaitingPopup(Strings.Get(StringID.GENERAL_DESC_PROCESSING));
        }

        public static GenericPopup OpenPopupWarning(string warningText, bool dismissable)
        {
            // A non-dismissable warning is an Info popup with no buttons and the back key
            // disabled, so the code that opened it has to revoke it itself.
            return OpenPopup(Strings.Get(StringID.GENERAL_TITLE_WARNING), warningText, (dismissable) ? EPopupType.Alert : EPopupType.Info);
        }

        public static GenericPopup OpenPopupError(string errorText)
        {
            return OpenPopup(Strings.Get(StringID.ERROR_TITLE_ERROR), errorText, EPopupType.Alert);
        }

        public static GenericPopup OpenPopupError()
        {
            return OpenPopupError(Strings.Get(StringID.MESSAGE_DESC_ERROR));
        }

        public static void KickAllInstances()
        {
            // DestroyImmediate runs each OnDestroy at once, so the counter falls per instance and
            // the last-popup event fires during this loop when the count reaches 0.
            GenericPopup[] instances = GameObject.FindObjectsOfType<GenericPopup>();
            if(instances != null && instances.Length > 0)
            {
                for (int i = 0; i < instances.Length; ++i)
                    GameObject.DestroyImmediate(instances[i].gameObject);
            }
        }

        public static void RegisterLastPopupKilledListener(UnityAction listener)
        {
            _lastPopupKilledEvent.AddListener(listener);
        }

        public static void UnregisterLastPopupKilledListener(UnityAction listener)
        {
            _lastPopupKilledEvent.RemoveListener(listener);
        }

        private static void OnPopupSpawned()
        {
            _instancesCount++;
        }

        private static void OnPopupDestroyed()
        {
            _instancesCount--;

            CheckAlivePopups();
        }
        private static void CheckAlivePopups()
        {
            // Fires only on an exact zero, so listeners are called each time a decrement brings
            // the count back to no live popups.
            if(_instancesCount == 0)
            {
                _lastPopupKilledEvent.Invoke();
            }
        }
        #endregion //STATIC METHODS
    }
}
