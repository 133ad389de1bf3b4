using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeAlphaScale : FX_Base
    {
        private const string ColorProperty = "_Color";

        #region SERIALIZE_FIELDS
        [SerializeField]
        private float _duration = 1f;
        [SerializeField]
        private float _alphaStartValue = 1f;
        [SerializeField]
        private float _alphaEndValue = 0f;
        [SerializeField]
        private Vector3 _scaleStartValue = Vector3.one;
        [SerializeField]
        private Vector3 _scaleEndValue = Vector3.one;
        #endregion

        #region PRIVATE_FIELDS
        private Renderer[] _renderers;
        private Graphic[] _graphics;
        private float _elapsedTime;
        private bool _isPlaying;
        #endregion

        #region MONOBEHAVIOUR_METHODS
        private void Update()
        {
            if (!_isPlaying)
            {
                return;
            }

            _elapsedTime += Time.deltaTime;
            float progress = _duration > 0f ? Mathf.Clamp01(_elapsedTime / _duration) : 1f;
            Apply(progress);

            if (progress >= 1f)
            {
                _isPlaying = false;
                enabled = false;
                Log("Alpha scale fade ended on " + name);
            }
        }
        #endregion

        #region PROTECTED_METHODS
        protected override void Initialize()
        {
            _renderers = GetComponentsInChildren<Renderer>(true);
            _graphics = GetComponentsInChildren<Graphic>(true);
            _elapsedTime = 0f;
            _isPlaying = true;
            enabled = true;
            Apply(0f);
        }
        #endregion

        #region PRIVATE_METHODS
        private void Apply(float progress)
        {
            float alpha = Mathf.Lerp(_alphaStartValue, _alphaEndValue, progress);
            transform.localScale = Vector3.Lerp(_scaleStartValue, _scaleEndValue, progress);

            foreach (Renderer rend in _renderers)
            {
                if (rend != null && rend.material.HasProperty(ColorProperty))
                {
                    SetMaterialAlpha(rend, ColorProperty, alpha);
                }
            }

            foreach (Graphic graphic in _graphics)
            {
                if (graphic != null)
                {
                    SetGraphicAlpha(graphic, alpha);
                }
            }
        }
        #endregion
    }
}
