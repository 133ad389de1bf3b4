/*
 * Base for a hand pointer image that swaps between a pressing sprite and a hover sprite and
 * records which state it is in; Stop returns it to hover and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public abstract class HandBase : MonoBehaviour
    {
        [SerializeField]
        private Image _hand = null;

        [SerializeField]
        private Sprite _pressingSprite = null;

        [SerializeField]
        private Sprite _overSprite = null;

        private bool _pressing = false;

        public virtual void Stop()
        {
            SetPressing(false);
            gameObject.SetActive(false);
        }

        protected Image Hand
        {
            get { return _hand; }
        }

        protected bool Pressing
        {
            get { return _pressing; }
        }

        /// <summary>
        /// A missing sprite leaves the current image in place, but the pressing flag is still
        /// updated.
        /// </summary>
        protected void SetPressing(bool pressing)
        {
            var sprite = pressing ? _pressingSprite : _overSprite;

            if (sprite != null)
            {
                Hand.sprite = sprite;
            }

            _pressing = pressing;
        }
    }
}
