/*
 * Base for components that set their text from a localization key once, when they wake, and then
 * disable themselves. The key is serialized as a string and checked with Strings.IsDefined before
 * any lookup. Subclasses decide how the text is applied through FillText and what to show through
 * SetNoLocKeyText when the component is marked as having no key.
 */
using Assets.Scripts.Localization;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public abstract class LocalizerBase : MonoBehaviour
    {
        public StringID LocKey
        {
            get
            {
                // An undefined stored string reads back as GENERAL_BTN_CANCEL instead of failing.
                if (Strings.IsDefined(_locKeyAsStr))
                {
                    return Strings.StringToStringID(_locKeyAsStr);
                }
                return StringID.GENERAL_BTN_CANCEL;
            }
            set { _locKeyAsStr = value.ToString(); }
        }

        public bool ToUpper
        {
            get { return _toUpper; }
            set { _toUpper = value; }
        }

        public bool DoesKeyExist
        {
            get { return _doesKeyExist; }
            set { _doesKeyExist = value; }
        }

        protected abstract void FillText(string txt);
        protected abstract void SetNoLocKeyText();

        [SerializeField]
        private bool _toUpper;

        [SerializeField]
        private string _locKeyAsStr = StringID.GENERAL_BTN_CANCEL.ToString();

        [SerializeField]
        private bool _doesKeyExist = true;

        private void Awake()
        {
            // When _doesKeyExist is false, the key is ignored and only SetNoLocKeyText runs.
            if (_doesKeyExist)
            {
                if (Strings.IsDefined(_locKeyAsStr))
                {
                    string value = Strings.Get(_locKeyAsStr);
                    if (_toUpper) value = value.ToUpper();
                    FillText(value);
                }
                else
                {
                    // An undefined key only logs a warning; the text is left unchanged.
                    Debug.LogWarningFormat(gameObject, "TextLocalized :: Invalid loc key ({0}) on {1}",
                        _locKeyAsStr, name);
                }
            }
            else
            {
                SetNoLocKeyText();
            }

            // Turns the component off after the one-time fill, so changing LocKey later does not
            // refresh the text.
            enabled = false;
        }
    }
}
