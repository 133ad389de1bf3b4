/*
 * EULA popup whose close button stays non-interactable until every EulaModule reports accepted,
 * with each checkbox change re-checking all modules. The cancel button and the Android back key
 * both run Revoke, which here also destroys the popup, so one instance serves a single showing.
 * Checkbox and cancel listeners are attached on enable and removed on disable so they do not stack
 * across activations.
 */
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Popups
{
    public class EulaPopup : BasicPopup
    {
        [SerializeField]
        private EulaModule[] _eulaModules;

        [SerializeField]
        private Button _cancelButton;

        protected override void Awake()
        {
            base.Awake();

            // Set before any checkbox event, so the button can only become usable through
            // EulaModuleCheckboxHandler.
            CloseButton.interactable = false;
            
            Canvas popupCanvas = GetComponentInChildren<Canvas>();
            if(popupCanvas != null)
                popupCanvas.EnableBestCanvasScaler();
        }

        #region Public API

        private void OnEnable()
        {
            foreach (EulaModule eulaModule in _eulaModules) {
                eulaModule.CheckboxEvent.AddListener(EulaModuleCheckboxHandler);
            }

            _cancelButton.onClick.AddListener(Revoke);

            // The back key is routed to the cancel button's handlers, not the close button's.
            MsdkHandler.Instance.PushAndroidBackKeyListner(_cancelButton.onClick.Invoke);
        }

        private void OnDisable()
        {
            foreach (EulaModule eulaModule in _eulaModules) {
                eulaModule.CheckboxEvent.RemoveListener(EulaModuleCheckboxHandler);
            }

            _cancelButton.onClick.RemoveListener(Revoke);
        }

        public override void Revoke()
        {
            base.Revoke();
            // Destroyed after base.Revoke has played the sound and popped the back-key listener.
            Destroy(this.gameObject);
        }
        
        #endregion

        #region Private Methods

        private void EulaModuleCheckboxHandler()
        {
            CloseButton.interactable = CheckEula();
        }

        private bool CheckEula()
        {
            foreach(EulaModule eulaModule in _eulaModules) {
                if(!eulaModule.Accepted)
                    return false;
            }

            // Also reached with no modules, so an empty array counts as accepted.
            return true;
        }

        #endregion
    }
}
