/*
 * Popup with a title and body text that switches off every TouchScript CameraLayer while it is
 * active and switches them back on when it is disabled. Text can be shown at once with Display, or
 * stored with RequestDisplay and shown later through DisplayRequestedInfo, which skips the display
 * if the popup is already visible. Hide cancels a pending request.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using TouchScript.Layers;

namespace Assets.Scripts.Mono.Common
{
    public class InfoPopup : UIBase
    {
        [SerializeField]
        private Text _title = null;

        [SerializeField]
        private Text _text = null;

        private bool _requestOpening;
        private String _requestedText;
        private CameraLayer[] _touchScriptLayer;

        #region mono
        protected virtual void Awake()
        {
            // The layers are collected once here, so layers created later are not switched off
            // while the popup is open.
            _touchScriptLayer = FindObjectsOfType<CameraLayer>();
            _requestOpening = false;
        }

        private void OnEnable()
        {
            DisableAllTouchScriptInteractions();
        }

        private void OnDisable()
        {
            EnableAllTouchScriptInteractions();
        }
        #endregion

        #region public functions
        public virtual void Display(String text)
        {
            Display(string.Empty, text);
        }


        public virtual void Display(String title, String text)
        {
            Show();
            SetTitle(title);
            SetText(text);
        }


        /// <summary>
        /// Only the text is kept, and a later request replaces an earlier one.
        /// </summary>
        public virtual void RequestDisplay(String text, params System.Object[] parameters)
        {
            _requestOpening = true;
            _requestedText = text;
        }

        /// <summary>
        /// The request flag is cleared even when nothing is displayed because the popup is already
        /// showing.
        /// </summary>
        public void DisplayRequestedInfo()
        {
            _requestOpening = false;
            DisplayRequestedInfoInternal(IsDisplayed);
        }

        /// <summary>
        /// An open popup keeps its current content rather than being replaced by the requested
        /// text.
        /// </summary>
        protected virtual void DisplayRequestedInfoInternal(Boolean wasAlreadyDisplayed)
        {
            if (wasAlreadyDisplayed)
            {
                return;
            }
            Display(_requestedText);
        }

        public void SetText(String text)
        {
            _text.text = text;
        }

        public void SetTitle(String title)
        {
            _title.text = title;
        }
        #endregion

        public override void Hide()
        {
            base.Hide();
            _requestOpening = false;
        }

        /// <summary>
        /// False when this object or any of its parents is inactive.
        /// </summary>
        public bool IsDisplayed
        {
            get { return gameObject.activeInHierarchy; }
        }

        public bool OpeningRequested
        {
            get { return _requestOpening; }
        }

        private void DisableAllTouchScriptInteractions()
        {
            if (_touchScriptLayer.Length > 0)
            {
                foreach (var layer in _touchScriptLayer)
                {
                    layer.enabled = false;
                }
            }
        }

        private void EnableAllTouchScriptInteractions()
        {
            if (_touchScriptLayer.Length > 0)
            {
                foreach (var layer in _touchScriptLayer)
                {
                    layer.enabled = true;
                }
            }

        }
    }
}
