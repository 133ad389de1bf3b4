using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeColorScale : FX_Base
    {
        private const string ColorProperty = "_TintColor";

        #region SERIALIZE_FIELDS
        [SerializeField]
        private float _duration = 0.5f;
        [SerializeField]
        private Color _colorStartValue = Color.white;
        [SerializeField]
        private Color _colorEndValue = new Color(1f, 1f, 1f, 0f);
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
                Log("Color scale fade ended on " + name);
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
            Color color = Color.Lerp(_colorStartValue, _colorEndValue, progress);
            transform.localScale = Vector3.Lerp(_scaleStartValue, _scaleEndValue, progress);

            foreach (Renderer rend in _renderers)
            {
                if (rend != null && rend.material.HasProperty(ColorProperty))
                {
                    rend.material.SetColor(ColorProperty, color);
                }
            }

            foreach (Graphic graphic in _graphics)
            {
                if (graphic != null)
                {
                    SetGraphicColor(graphic, color);
                }
            }
        }
        #endregion
    }
}
