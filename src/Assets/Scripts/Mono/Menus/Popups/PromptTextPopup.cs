/*
 * Text prompt popup: Display fills the title and content, clears the input and disables confirm
 * until the input passes CheckInputValidity with the bounds 3 and the given maximum length.
 * Confirming runs Revoke, which strips every confirm listener, so SetConfirmAction must be called
 * again after each Display. InputValue returns the entered text without trailing whitespace.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Popups
{
    public class PromptTextPopup : BasicPopup
    {
        [SerializeField]
        private InputField _inputField;

        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _content;

        [SerializeField]
        private Button _confirmButton;

        private int _maxLength;
        public string InputValue
        {
            // Trailing whitespace is dropped, while leading spaces are kept.
            get { return _inputField.text.TrimEnd(); }
        }
        
        protected override void Awake()
        {
            base.Awake();
            gameObject.EnableBestCanvasScaler();
            _inputField.onValueChange.AddListener(InputChangedHandler);
        }

        public void Display(string title, string content, int maxLength)
        {
            Display();
            _title.text = title;
            _content.text = content;
            // Stored before the text is reset, so any value-change check already uses the new
            // limit.
            _maxLength = maxLength;
            // Re-added on every Display and removed through RemoveAllListeners in Revoke, so it
            // never stacks.
            _confirmButton.onClick.AddListener(Revoke);
            _confirmButton.interactable = false;
            _inputField.text = string.Empty;
        }

        public void SetEntry(string entry)
        {
            _inputField.text = entry;
        }
        public override void Revoke()
        {
            base.Revoke();
            _confirmButton.onClick.RemoveAllListeners();
        }

        private void InputChangedHandler(string val)
        {
            // Re-evaluated on every edit, so confirm is enabled only while the current text is
            // valid.
            _confirmButton.interactable = _inputField.CheckInputValidity(3, _maxLength);
        }

        public void SetConfirmAction(UnityEngine.Events.UnityAction callback)
        {
            _confirmButton.onClick.AddListener(callback);
        }
    }
}
