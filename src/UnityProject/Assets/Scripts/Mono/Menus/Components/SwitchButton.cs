/*
 * An on/off switch made of two buttons where the active one is the state: clicking the shown
 * button flips it and raises OnStateChanged.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class SwitchButton : MonoBehaviour
    {
        [SerializeField] private Button _onButton;
        [SerializeField] private Button _offButton;

        private readonly UnityEvent _onStateChanged = new UnityEvent();

        public UnityEvent OnStateChanged { get { return _onStateChanged; }}

        public bool IsOn
        {
            // The state is read from the on-button's active flag, not stored separately.
            get { return _onButton.gameObject.activeSelf; }
            set
            {
                _onButton.gameObject.SetActive(value);
                _offButton.gameObject.SetActive(!value);
            }
        }

        public bool Interactable
        {
            set
            {
                _onButton.interactable = value;
                _offButton.interactable = value;
            }
        }

        /// <summary>
        /// Raises OnStateChanged on every call, even when the state is unchanged.
        /// </summary>
        public void ChangeState(bool on)
        {
            IsOn = on;
            _onStateChanged.Invoke();
        }

        private void OnEnable()
        {
            // Added on enable and removed on disable, so re-enabling registers no duplicates.
            _onButton.onClick.AddListener(OnButtonHandler);
            _offButton.onClick.AddListener(OffButtonHandler);
        }

        private void OnDisable()
        {
            _onButton.onClick.RemoveListener(OnButtonHandler);
            _offButton.onClick.RemoveListener(OffButtonHandler);
        }

        private void OnButtonHandler()
        {
            // The shown on-button switches off; the off-button switches on.
            ChangeState(false);
        }

        private void OffButtonHandler()
        {
            ChangeState(true);
        }
    }
}
