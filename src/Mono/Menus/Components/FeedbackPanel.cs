using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A short message shown over a menu part: a hint, or the reason why an action is refused
    /// </summary>
    public class FeedbackPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _messageText;
        [SerializeField]
        private GameObject _hintBackground;
        [SerializeField]
        private GameObject _errorBackground;

        public void Display(string message, bool isHint)
        {
            if (_messageText != null)
            {
                _messageText.text = message;
            }
            if (_hintBackground != null)
            {
                _hintBackground.SetActive(isHint);
            }
            if (_errorBackground != null)
            {
                _errorBackground.SetActive(!isHint);
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
