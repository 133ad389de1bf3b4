/*
 * Types a tutorial message into a text box one step at a time and anchors its window to a chosen
 * screen edge or corner. WriteText stores the wanted string and restarts the typing coroutine.
 * Typing progress is read from the length of the displayed text, so that text must stay a prefix
 * of the wanted string. Typing ends either when the coroutine runs out of characters or when
 * ApplyWantedTextImmediately copies the whole string; both paths go through OnEndTyping, which
 * shows the next-step arrow and fires a one-shot handler.
 */
using System.Collections;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Tutorial
{
    public class TutorialTextBox : TextBoxBase
    {
        /// <summary>
        /// Seconds waited after each typing step; a whole rich-text tag counts as a single step.
        /// </summary>
        [SerializeField]
        private float _delayBetweenChars = 0.07f;

        [SerializeField]
        private RectTransform _window;

        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private GameObject _nextStepArrow;

        [SerializeField]
        private GameObject _bottomSpring;

        [SerializeField]
        private GameObject _rightSpring;

        /// <summary>
        /// Pivot offset past the anchored edge, in fractions of the window size. With 0.1, top
        /// positions use pivot y 1.1 and bottom positions use -0.1, so the window is pulled inward
        /// from the edge by 10% of its height.
        /// </summary>
        [SerializeField]
        private float _relativePosY;

        /// <summary>
        /// One-shot callback, cleared by OnEndTyping after it runs.
        /// </summary>
        private UnityAction _typingEndedHandler;

        private string _wantedText;

        private bool _isTyping;

        private bool _showNextStepArrow;

        protected override void Awake()
        {
            base.Awake();

            _wantedText = string.Empty;
            _isTyping = false;
            _showNextStepArrow = true;
        }

        public void WriteText(string text)
        {
            gameObject.SetActive(true);
            // Emptying the text resets progress, because the next character is looked up by the
            // displayed text's length.
            _text.text = string.Empty;

            _wantedText = text;
            // Stopping by name before restarting keeps an earlier run from appending to the new
            // text; stopping by name only affects coroutines that were started by name.
            StopCoroutine("CoAutoWriteText");
            StartCoroutine("CoAutoWriteText");

            _nextStepArrow.SetActive(false);

            // Writing resets the springs to the bottom one, so SetScreenPosition must come after
            // WriteText for TopRight to keep the right spring.
            ActivateBottomSpring(true);
        }

        public void SetScreenPosition(ScreenPosition screenPosition)
        {
            switch (screenPosition)
            {
                case ScreenPosition.TopCenter:
                    SetWindowToAnchor(new Vector2(0.5f, 1f), new Vector2(0.5f, 1 + _relativePosY));
                    break;
                case ScreenPosition.TopRight:
                    ActivateRightSpring(true);
                    SetWindowToAnchor(new Vector2(1f, 1f), new Vector2(1f, 1 + _relativePosY));
                    break;
                case ScreenPosition.BottomCenter:
                    ActivateBottomSpring(true);
                    SetWindowToAnchor(new Vector2(0.5f, 0f), new Vector2(0.5f, -_relativePosY));
                    break;
                case ScreenPosition.BottomRight:
                    ActivateBottomSpring(true);
                    SetWindowToAnchor(new Vector2(1f, 0f), new Vector2(1f, -_relativePosY));
                    break;
                case ScreenPosition.BottomLeft:
                    ActivateBottomSpring(true);
                    SetWindowToAnchor(new Vector2(0f, 0f), new Vector2(0f, -_relativePosY));
                    break;
                // The fallback anchors bottom-right like BottomRight but leaves the springs
                // unchanged.
                default:
                    Debug.LogWarning("TutorialHUD.ShowTextBox - Unhandled screen pos: " + screenPosition.ToString());
                    SetWindowToAnchor(new Vector2(1f, 0f), new Vector2(1f, -_relativePosY));
                    break;
            }
        }

        public void ApplyWantedTextImmediately()
        {
            // Stopping the coroutine first keeps it from later calling OnEndTyping a second time.
            StopAllCoroutines();
            _text.text = _wantedText;

            OnEndTyping();
        }

        public void SkipText()
        {
            // The first skip finishes the typing and the next one hides the box.
            if (_isTyping)
            {
                ApplyWantedTextImmediately();
            }
            else
            {
                HideTextBox();
            }
        }

        public override void HideTextBox()
        {
            base.HideTextBox();
            // Stops typing so text doesn't keep growing while hidden.
            StopAllCoroutines();
            _nextStepArrow.SetActive(false);
            _isTyping = false;
        }

        private void SetWindowToAnchor(Vector2 anchor, Vector2 pivot)
        {
            _window.anchorMin = anchor;
            _window.anchorMax = anchor;
            _window.pivot = pivot;

            // A zero offset puts the pivot exactly on the anchor point.
            _window.anchoredPosition = Vector2.zero;
        }

        private void OnEndTyping()
        {
            _isTyping = false;

            if (_showNextStepArrow)
            {
                _nextStepArrow.SetActive(true);
            }

            if (_typingEndedHandler != null)
            {
                _typingEndedHandler.Invoke();
            }

            // Cleared after the call, so a handler registered from inside the callback is
            // discarded.
            _typingEndedHandler = null;
        }

        public bool IsTyping
        {
            get
            {
                return _isTyping;
            }
        }

        public bool IsDisplayed
        {
            get
            {
                return gameObject.activeInHierarchy;
            }
        }
        public void InitRectTransform(float width, float height)
        {
            var rt = GetComponent<RectTransform>();

            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);

            rt.anchoredPosition3D = new Vector3(0, 0, -60);
            rt.sizeDelta = new Vector2(width, height);
        }

        public void InitTitle(int missionIdx)
        {
            if (_title != null)
            {
                _title.text = Localization.Strings.GetFormat(StringID.TUTO_TITLE_MISSION, missionIdx.ToString());
            }
        }

        public void SetTypingEndedHandler(UnityAction handler)
        {
            _typingEndedHandler = handler;
        }

        public void SetShowNextStepArrow(bool on)
        {
            _showNextStepArrow = on;
        }

        /// <summary>
        /// Turning one spring on hides the other; turning it off leaves the other as it is.
        /// </summary>
        private void ActivateBottomSpring(bool on)
        {
            if (_bottomSpring != null)
            {
                _bottomSpring.SetActive(on);
            }

            if (on && _rightSpring != null)
            {
                _rightSpring.SetActive(false);
            }
        }

        private void ActivateRightSpring(bool on)
        {
            if (_rightSpring != null)
            {
                _rightSpring.SetActive(on);
            }

            if (on && _bottomSpring != null)
            {
                _bottomSpring.SetActive(false);
            }
        }

        private IEnumerator CoAutoWriteText()
        {
            _isTyping = true;

            while (HasNextChar())
            {
                char nextChar = GetNextChar();

                _text.text += nextChar;

                // After a '<', characters up to and including '>' are added in the same step, so a
                // partial tag is never shown. For example, "<b>Hi" appears as "<b>", then "<b>H",
                // then "<b>Hi".
                if (nextChar == '<')
                {
                    while (nextChar != '>' && HasNextChar())
                    {
                        nextChar = GetNextChar();
                        _text.text += nextChar;
                    }
                }

                yield return new WaitForSeconds(_delayBetweenChars);
            }

            OnEndTyping();
        }

        private char GetNextChar()
        {
            // The index is the displayed length, so this is valid only while HasNextChar is true.
            return _wantedText[_text.text.Length];
        }

        private bool HasNextChar()
        {
            return _text.text.Length < _wantedText.Length;
        }
    }
}
