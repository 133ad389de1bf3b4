using System.Collections.Generic;
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Tutorial
{
    [RequireComponent(typeof(Canvas))]
    public class TutorialHUD : MonoBehaviour
    {
        [SerializeField]
        private TutorialTextBox _textBox;

        [SerializeField]
        private MovingHand _hand;

        [SerializeField]
        private bool _handFadingOut = true;

        [SerializeField]
        private GameObject _hudElementHighlightPrefab;

        [SerializeField]
        private GameObject _cardElementHighlightPrefab;

        private readonly Dictionary<Transform, GameObject> _highlights = new Dictionary<Transform, GameObject>();

        #region TextBox

        public void InitTextBoxTitle(int missionNumber)
        {
            _textBox.InitTitle(missionNumber);
        }

        public void ShowTextBox(string text, ScreenPosition screenPosition)
        {
            _textBox.SetScreenPosition(screenPosition);
            _textBox.WriteText(text);
        }

        public void HideTextBox()
        {
            _textBox.HideTextBox();
        }

        public void SkipTextBox()
        {
            _textBox.SkipText();
        }

        public bool IsTextBoxDisplayed()
        {
            return _textBox.IsDisplayed;
        }

        public bool IsTextBoxTyping()
        {
            return _textBox.IsTyping;
        }

        #endregion

        #region Hand

        public void ShowHand(Vector3 from, Vector3 to, ScreenPosition handOrigin, float handSpeed, string text)
        {
            _hand.StartMove(from, to, handOrigin, handSpeed, _handFadingOut);

            if (!string.IsNullOrEmpty(text))
            {
                _hand.ShowIndicationText(text);
            }
            else
            {
                _hand.HideIndicationText();
            }
        }

        public void ShowSetupHand()
        {
            _hand.StartMove();
            _hand.ShowCurrentIndicationText();
        }

        public void HideHand()
        {
            _hand.Stop();
        }

        #endregion

        #region Highlights

        public void HighlightHudElement(Transform element)
        {
            Highlight(element, _hudElementHighlightPrefab);
        }

        public void HighlightCardElement(Transform element)
        {
            Highlight(element, _cardElementHighlightPrefab);
        }

        public void UnlightElement(Transform element)
        {
            GameObject highlight;

            if (_highlights.TryGetValue(element, out highlight))
            {
                _highlights.Remove(element);

                if (highlight != null)
                {
                    Destroy(highlight);
                }
            }
        }

        private void Highlight(Transform element, GameObject highlightPrefab)
        {
            if (_highlights.ContainsKey(element))
            {
                return;
            }

            if (highlightPrefab == null)
            {
                Debug.LogWarning("TutorialHUD :: Highlight prefab not set, cannot highlight " + element.name);
                return;
            }

            GameObject highlight = Instantiate(highlightPrefab);
            highlight.transform.SetParentAsOrigin(element);
            highlight.SetActive(true);
            _highlights.Add(element, highlight);
        }

        #endregion
    }
}
