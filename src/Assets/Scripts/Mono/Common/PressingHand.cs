/*
 * Alternates a hand between its pressed and released poses at a fixed interval while it sits on a
 * button. The toggling coroutine starts in OnEnable, so activating the object in StartPress starts
 * it, and the coroutine reads _switchSpriteTime afresh on each wait.
 */
using System.Collections;
using Assets.Scripts.Mono.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class PressingHand : HandBase
    {
        [SerializeField]
        private float _switchSpriteTime;

        private bool _isAnimated;

        // --------------------------

        private void Awake()
        {
            _isAnimated = false;
        }

        private void OnEnable()
        {
            SetPressing(false);
            StartCoroutine(CoSwitchSprite());
        }

        private void OnDisable()
        {
            StopCoroutine("CoSwitchSprite");
            _isAnimated = false;
        }

        //--------------------------

        public void StartPress(Button btn)
        {
            StartPress(btn, Vector3.zero, _switchSpriteTime);
        }

        public void StartPress(Button btn, Vector3 localPosition)
        {
            StartPress(btn, localPosition, _switchSpriteTime);
        }

        public void StartPress(Button btn, Vector3 localPosition, float switchTime)
        {
            // Activation runs OnEnable, and the coroutine runs up to its first wait at once, so
            // that wait uses the previous interval and only later waits use switchTime.
            gameObject.SetActive(true);

            transform.SetParentAsOrigin(btn.transform);

            transform.localPosition = localPosition;

            _switchSpriteTime = switchTime;
        }

        //--------------------------

        private IEnumerator CoSwitchSprite()
        {
            _isAnimated = true;

            // Runs until OnDisable clears _isAnimated.
            while (_isAnimated)
            {
                yield return new WaitForSeconds(_switchSpriteTime);
                SetPressing(!Pressing);
            }
        }
    }
}
