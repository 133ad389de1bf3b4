using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.FX
{
    public class FX_Fade : FX_Base
    {
        private const string ColorProperty = "_Color";

        #region SERIALIZE_FIELDS
        [SerializeField]
        private float _duration = 0.3f;
        [SerializeField]
        private float _alphaStartValue = 1f;
        [SerializeField]
        private float _alphaEndValue = 0f;
        #endregion

        #region PRIVATE_FIELDS
        private List<Renderer> _childrenRenderers;
        private Graphic[] _childrenGraphics;
        private float[] _renderersAlpha;
        private float[] _graphicsAlpha;
        private float _elapsedTime;
        private bool _isPlaying;
        private bool _isReversed;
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
            ApplyAlpha(_isReversed ? Mathf.Lerp(_alphaEndValue, _alphaStartValue, progress) : Mathf.Lerp(_alphaStartValue, _alphaEndValue, progress));

            if (progress >= 1f)
            {
                _isPlaying = false;
                enabled = false;
                Log("Fade ended on " + name);
            }
        }
        #endregion

        #region PROTECTED_METHODS
        protected override void Initialize()
        {
            if (_childrenRenderers == null)
            {
                FindChildren();
            }

            if (_renderersAlpha == null)
            {
                SaveChildrenParameters();
            }

            _elapsedTime = 0f;
            _isPlaying = true;
            enabled = true;
        }
        #endregion

        #region PRIVATE_METHODS
        private void ApplyAlpha(float alpha)
        {
            for (int i = 0; i < _childrenRenderers.Count; i++)
            {
                if (_childrenRenderers[i] != null && _childrenRenderers[i].material.HasProperty(ColorProperty))
                {
                    SetMaterialAlpha(_childrenRenderers[i], ColorProperty, alpha);
                }
            }

            for (int i = 0; i < _childrenGraphics.Length; i++)
            {
                if (_childrenGraphics[i] != null)
                {
                    SetGraphicAlpha(_childrenGraphics[i], alpha);
                }
            }
        }

        private void RestoreSavedAlpha()
        {
            for (int i = 0; i < _childrenRenderers.Count; i++)
            {
                if (_childrenRenderers[i] != null && _childrenRenderers[i].material.HasProperty(ColorProperty))
                {
                    SetMaterialAlpha(_childrenRenderers[i], ColorProperty, _renderersAlpha[i]);
                }
            }

            for (int i = 0; i < _childrenGraphics.Length; i++)
            {
                if (_childrenGraphics[i] != null)
                {
                    SetGraphicAlpha(_childrenGraphics[i], _graphicsAlpha[i]);
                }
            }
        }
        #endregion

        #region PUBLIC_METHODS
        public void FindChildren()
        {
            _childrenRenderers = GetChildrenRenderersNoParticles(transform);
            _childrenGraphics = GetComponentsInChildren<Graphic>(true);
            _renderersAlpha = null;
            _graphicsAlpha = null;
        }

        public void SaveChildrenParameters()
        {
            if (_childrenRenderers == null)
            {
                FindChildren();
            }

            _renderersAlpha = new float[_childrenRenderers.Count];
            for (int i = 0; i < _childrenRenderers.Count; i++)
            {
                Renderer rend = _childrenRenderers[i];
                _renderersAlpha[i] = rend != null && rend.material.HasProperty(ColorProperty) ? rend.material.GetColor(ColorProperty).a : 1f;
            }

            _graphicsAlpha = new float[_childrenGraphics.Length];
            for (int i = 0; i < _childrenGraphics.Length; i++)
            {
                _graphicsAlpha[i] = _childrenGraphics[i] != null ? _childrenGraphics[i].GetColor().a : 1f;
            }
        }

        public void Reset()
        {
            _isPlaying = false;
            _elapsedTime = 0f;

            if (_childrenRenderers != null && _renderersAlpha != null)
            {
                RestoreSavedAlpha();
            }
        }

        public override void Play()
        {
            _isReversed = false;
            base.Play();
        }

        public void ReversePlay()
        {
            _isReversed = true;
            base.Play();
        }
        #endregion
    }
}
