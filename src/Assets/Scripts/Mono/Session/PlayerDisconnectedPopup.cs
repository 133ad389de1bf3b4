/*
 * Shows a popup when the local player or the opponent disconnects, with a title and content for
 * whichever side it names and a countdown text. RequestDisplay records which side dropped, and the
 * first side to drop decides the texts. OnReconnection only clears that side's flag and raises a
 * pending flag. The next Update then either switches the texts to the side still offline or hides
 * the popup. Localized strings are read once in Awake. SetTimer is public so the countdown can be
 * refreshed from elsewhere.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Session
{
    public class PlayerDisconnectedPopup : InfoPopup
    {
        [SerializeField]
        private Text _timerText;

        /// <summary>
        /// Per-side disconnection flags: RequestDisplay sets them and OnReconnection clears them.
        /// </summary>
        private bool _isPlayerDisconnected;
        private bool _isOpponentDisconnected;
        /// <summary>
        /// Side whose texts are on screen; RequestDisplay sets it only when neither side was
        /// already disconnected, and Update chooses it again after a reconnection.
        /// </summary>
        private bool _firstDisconnectedIsLocal;
        /// <summary>
        /// Pending-work flag set by OnReconnection and consumed by the next Update, so text changes
        /// and hiding happen there rather than inside the reconnection call.
        /// </summary>
        private bool _reconnectionDetected;

        private string _timerFormat;
        private string _localDisconnectedTitleLocText;
        private string _otherDisconnectedTitleLocText;
        private string _localDisconnectedContentLocText;
        private string _otherDisconnectedContentLocText;

        protected override void Awake()
        {
            base.Awake();

            _isPlayerDisconnected = _isOpponentDisconnected = false;
            _reconnectionDetected = false;
            // All display strings are fetched once here so later text swaps and timer updates need
            // no lookups.
            _timerFormat = Strings.Get(StringID.TIMER_FORMAT_XSEC);
            _localDisconnectedTitleLocText = Strings.Get(StringID.SESSION_POPUP_DISCONNECTED_LOCAL_TITLE);
            _otherDisconnectedTitleLocText = Strings.Get(StringID.SESSION_POPUP_DISCONNECTED_OTHER_TITLE);
            _localDisconnectedContentLocText = Strings.Get(StringID.SESSION_POPUP_DISCONNECTED_LOCAL_CONTENT);
            _otherDisconnectedContentLocText = Strings.Get(StringID.SESSION_POPUP_DISCONNECTED_OTHER_CONTENT);

            Canvas canvas = GetComponentInChildren<Canvas>();
            if (canvas != null)
            {
                canvas.EnableBestCanvasScaler();
            }
        }

        void Update()
        {
            if (_reconnectionDetected)
            {
                // Local texts win when the local player is still offline, e.g. both dropped and
                // the opponent reconnects: _isPlayerDisconnected is still true, so the local title
                // and content are shown.
                if (_isPlayerDisconnected || _isOpponentDisconnected)
                {
                    _firstDisconnectedIsLocal = _isPlayerDisconnected;
                    UpdateTexts(_isPlayerDisconnected);
                }
                else
                {
                    Hide();
                }

                // Cleared so each reconnection is handled in one frame only.
                _reconnectionDetected = false;
            }
        }

        public bool FirstDisconnectedIsLocal
        {
            get { return _firstDisconnectedIsLocal; }
        }

        public override void RequestDisplay(string text, params object[] parameters)
        {
            base.RequestDisplay(text, parameters);

            // parameters[0] must be a bool (true means the local player), or the cast throws; with
            // no parameters only the base call runs and no flag changes.
            if (parameters != null && parameters.Length > 0)
            {
                bool disconnectedIsLocal = (bool)parameters[0];

                // A second disconnection leaves the first side unchanged, e.g. opponent drops,
                // then local drops: the opponent texts stay.
                if (!_isPlayerDisconnected && !_isOpponentDisconnected)
                {
                    _firstDisconnectedIsLocal = disconnectedIsLocal;
                }

                if (disconnectedIsLocal)
                    _isPlayerDisconnected = true;
                else
                    _isOpponentDisconnected = true;
            }
        }

        protected override void DisplayRequestedInfoInternal(bool wasAlreadyDisplayed)
        {
            base.DisplayRequestedInfoInternal(wasAlreadyDisplayed);

            // When already shown, the current texts and countdown are kept rather than reset to
            // 60.
            if (wasAlreadyDisplayed)
            {
                return;
            }

            UpdateTexts(_firstDisconnectedIsLocal);
            SetTimer(60f);
        }

        /// <summary>
        /// Touches no UI here; Update applies the change on its next run.
        /// </summary>
        public void OnReconnection(bool reconnectedIsLocal)
        {
            if (reconnectedIsLocal)
                _isPlayerDisconnected = false;
            else
                _isOpponentDisconnected = false;

            _reconnectionDetected = true;
        }

        private void UpdateTexts(bool disconnectedIsLocal)
        {
            string titleText = disconnectedIsLocal ? _localDisconnectedTitleLocText : _otherDisconnectedTitleLocText;
            string contentText = disconnectedIsLocal ? _localDisconnectedContentLocText : _otherDisconnectedContentLocText;

            SetText(contentText);
            SetTitle(titleText);
        }

        public void SetTimer(float time)
        {
            // Rounds up, so 59.2 seconds left shows as 60, and passes the number to the format as
            // a string.
            _timerText.text = string.Format(_timerFormat, Mathf.CeilToInt(time).ToString());
        }
    }
}
