/*
 * Base text box that clears its text on Awake, activates with the given text when shown, and
 * deactivates when hidden; subclasses override these steps.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public class TextBoxBase : MonoBehaviour
    {
        [SerializeField] protected TMPro.TextMeshProUGUI _text;

        protected virtual void Awake()
        {
            _text.text = string.Empty;
        }

        public virtual void ShowTextBox(string text)
        {
            this.gameObject.SetActive(true);
            _text.text = text;
        }

        public virtual void HideTextBox()
        {
            this.gameObject.SetActive(false);
        }
    }
}
