/*
 * A modal popup base: while its GameObject is active, UI interactions and every enabled
 * TouchScript camera layer found at Awake are switched off, and they come back when it
 * deactivates. Display activates the popup and pushes an Android back-key listener that fires the
 * close button's click handlers. Revoke plays a sound, deactivates the popup and pops that
 * listener, so each Display should be paired with one Revoke. The interaction lock is driven by
 * enabling and disabling rather than by Display, so a direct SetActive call also locks and
 * unlocks.
 */
using System.Collections.Generic;
using Assets.Scripts.Mono.Common;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Popups
{
    public class BasicPopup : UIBase
    {
        public Button CloseButton;

        /// <summary>
        /// Collected once in Awake, so layers created later are never disabled by this popup.
        /// </summary>
        private CameraLayer[] _allTouchScriptLayers;
        /// <summary>
        /// Holds only the layers this popup turned off, so layers that were already disabled before
        /// it opened stay disabled afterwards.
        /// </summary>
        private List<CameraLayer> _touchScriptLayersToReactivate;

        #region MonoBehaviour

        protected virtual void Awake()
        {
            _allTouchScriptLayers = FindObjectsOfType<CameraLayer>();
            _touchScriptLayersToReactivate = new List<CameraLayer>(_allTouchScriptLayers.Length);
        }

        private void Start()
        {
            // The close button is optional for this hookup, but Display and ActivateCloseButton
            // use it without a check and need it set.
            if(CloseButton != null)
                CloseButton.onClick.AddListener(Revoke);
        }

        private void OnEnable()
        {
            DisableAllUIInteractions();
            DisableAllTouchScriptInteractions();
        }

        private void OnDisable()
        {
            ReEnableAllUIInteractions();
            EnableAllTouchScriptInteractions();
        }
        #endregion

        #region Public API

        public void Display()
        {
            gameObject.SetActive(true);
            // The close button starts hidden and subclasses show it with ActivateCloseButton. The
            // back key still invokes its click handlers while it is hidden.
            CloseButton.gameObject.SetActive(false);
            MsdkHandler.Instance.PushAndroidBackKeyListner(CloseButton.onClick.Invoke);
        }

        public bool IsDisplayed {
            get {return gameObject.activeSelf;}
        }
        public void ActivateCloseButton(bool on)
        {
            CloseButton.gameObject.SetActive(on);
        }

        public virtual void Revoke()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            gameObject.SetActive(false);
            MsdkHandler.Instance.PopAndroidBackKeyListner();
        }
        #endregion

        #region Private Methods

        private void DisableAllTouchScriptInteractions()
        {
            if(_allTouchScriptLayers.Length > 0)
            {
                foreach(var layer in _allTouchScriptLayers)
                {
                    if(layer.enabled)
                    {
                        layer.enabled = false;
                        // Only layers that were enabled are recorded, so
                        // EnableAllTouchScriptInteractions never wakes a layer that something else
                        // had turned off.
                        _touchScriptLayersToReactivate.Add(layer);
                    }
                }
            }
        }
        
        private void EnableAllTouchScriptInteractions()
        {
            if(_touchScriptLayersToReactivate.Count > 0)
            {
                foreach(var layer in _touchScriptLayersToReactivate)
                {
                    layer.enabled = true;
                }

                // Cleared so the next opening starts from an empty list and no layer is re-enabled
                // twice.
                _touchScriptLayersToReactivate.Clear();
            }
        }
        #endregion
    }
}
