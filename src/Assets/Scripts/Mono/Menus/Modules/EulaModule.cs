/*
 * A EULA checkbox whose accepted state is simply the check icon's visibility. Clicking toggles the
 * icon and raises CheckboxEvent, and a second button opens the terms page in a browser.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class EulaModule : MonoBehaviour
    {
        [SerializeField] Button _checkboxButton;
        [SerializeField] Button _urlButton;
        [SerializeField] GameObject _checkIcon;

        public UnityEvent CheckboxEvent = new UnityEvent();

        /// <summary>
        /// Every newly created instance starts out unaccepted.
        /// </summary>
        private void Awake()
        {
            _checkIcon.SetActive(false);
        }

        /// <summary>
        /// Listeners are added on enable and removed on disable, so they are never registered twice
        /// across enable cycles.
        /// </summary>
        private void OnEnable()
        {
            _checkboxButton.onClick.AddListener(CheckboxButtonHandler);
            _urlButton.onClick.AddListener(UrlButtonHandler);
        }

        private void OnDisable()
        {
            _checkboxButton.onClick.RemoveListener(CheckboxButtonHandler);
            _urlButton.onClick.RemoveListener(UrlButtonHandler);
        }

        public bool Accepted { get { return _checkIcon.activeSelf; } }

        void CheckboxButtonHandler()
        {
            _checkIcon.SetActive(!_checkIcon.activeSelf);
            CheckboxEvent.Invoke();
        }

        void UrlButtonHandler()
        {
            Application.OpenURL("http://legal.example/");
        }
    }
}
