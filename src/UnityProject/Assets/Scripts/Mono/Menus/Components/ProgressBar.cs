/*
 * Shows a fraction by setting the mask's horizontal size relative to the width it had at Awake.
 * SetPercent jumps straight to that size. AnimateTo tweens there and then calls
 * OnAnimationComplete, which subclasses can override.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField] private RectTransform _mask;
        [SerializeField] private float _speed;

        private float _fullLength;

        private void Awake()
        {
            _fullLength = _mask.rect.width;
        }

        public void SetPercent(float percent)
        {
            float newLength = _fullLength * percent;
            _mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newLength);
        }

        protected void AnimateTo(float percent)
        {
            // Only growth counts: a shrink clamps to 0, so the time is 0 and the bar snaps at
            // once. For example, width 50 of 200 moving to 0.75 at speed 2 gives a change of 0.5
            // and a time of 0.25 s.
            float percentChange = Mathf.Clamp01(percent - _mask.rect.width / _fullLength);
            float time = percentChange / _speed;
            if (time <= 0.07f)
            {
                SetPercent(percent);
                OnAnimationComplete();
                return;
            }
            // The update and completion handlers are named by string, so renaming either method
            // silently breaks the tween.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", _mask.rect.width,
                "to"  , _fullLength * percent,
                "time", time,
                "onupdate", "OnAnimateUpdate",
                "oncomplete", "OnAnimationComplete"));
        }

        private void OnAnimateUpdate(float size)
        {
            _mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
        }

        protected virtual void OnAnimationComplete()
        {
        }
    }
}
