using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mono.FX
{
    public class FX_FadeEmissiv : FX_Base
    {
        private const string ColorProperty = "_Color";
        private const string EmissionProperty = "_Emission";
        private const string EmissiveMultiplierProperty = "_EmissiveMultiplier";

        #region SERIALIZE_FIELDS
        [SerializeField]
        protected Color _emissivColor = Color.white;
        [SerializeField]
        protected float _emissivStartValue = 1f;
        [SerializeField]
        protected float _emissivEndValue = 0f;
        [SerializeField]
        protected float _emissivStartDelay;
        [SerializeField]
        protected float _emissivDuration = 0.5f;
        [SerializeField]
        protected float _visibilityStartValue = 1f;
        [SerializeField]
        protected float _visibilityEndValue = 1f;
        [SerializeField]
        protected float _visibilityStartDelay;
        [SerializeField]
        protected float _visibilityDuration = 0.5f;
        #endregion

        #region PRIVATE_FIELDS
        private List<Renderer> _childrenRenderers;
        private float[] _originAlpha;
        private float[] _originEmissiveMultiplier;
        private Color[] _originEmission;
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

            float visibilityProgress = ComputeProgress(_visibilityStartDelay, _visibilityDuration);
            float emissivProgress = ComputeProgress(_emissivStartDelay, _emissivDuration);
            float visibility = Mathf.Lerp(_visibilityStartValue, _visibilityEndValue, visibilityProgress);
            float emissiv = Mathf.Lerp(_emissivStartValue, _emissivEndValue, emissivProgress);

            foreach (Renderer rend in _childrenRenderers)
            {
                if (rend == null)
                {
                    continue;
                }

                if (rend.material.HasProperty(ColorProperty))
                {
                    SetMaterialAlpha(rend, ColorProperty, visibility);
                }

                if (rend.material.HasProperty(EmissiveMultiplierProperty))
                {
                    rend.material.SetFloat(EmissiveMultiplierProperty, emissiv);
                }
            }

            if (visibilityProgress >= 1f && emissivProgress >= 1f)
            {
                _isPlaying = false;
                enabled = false;
                Log("Emissiv fade ended on " + name);
            }
        }
        #endregion

        #region PROTECTED_METHODS
        protected override void Initialize()
        {
            if (_childrenRenderers == null)
            {
                _childrenRenderers = GetChildrenRenderersNoParticles(transform);
                SaveOriginValues();
            }

            foreach (Renderer rend in _childrenRenderers)
            {
                if (rend != null && rend.material.HasProperty(EmissionProperty))
                {
                    rend.material.SetColor(EmissionProperty, _emissivColor);
                }
            }

            _elapsedTime = 0f;
            _isPlaying = true;
            enabled = true;
        }
        #endregion

        #region PRIVATE_METHODS
        private float ComputeProgress(float delay, float duration)
        {
            if (_elapsedTime < delay)
            {
                return 0f;
            }

            return duration > 0f ? Mathf.Clamp01((_elapsedTime - delay) / duration) : 1f;
        }

        private void SaveOriginValues()
        {
            int count = _childrenRenderers.Count;
            _originAlpha = new float[count];
            _originEmissiveMultiplier = new float[count];
            _originEmission = new Color[count];

            for (int i = 0; i < count; i++)
            {
                Material material = _childrenRenderers[i] != null ? _childrenRenderers[i].material : null;
                if (material == null)
                {
                    continue;
                }

                _originAlpha[i] = material.HasProperty(ColorProperty) ? material.GetColor(ColorProperty).a : 1f;
                _originEmissiveMultiplier[i] = material.HasProperty(EmissiveMultiplierProperty) ? material.GetFloat(EmissiveMultiplierProperty) : 0f;
                _originEmission[i] = material.HasProperty(EmissionProperty) ? material.GetColor(EmissionProperty) : Color.black;
            }
        }
        #endregion

        #region PUBLIC_METHODS
        public void Reset()
        {
            _isPlaying = false;
            enabled = false;

            if (_childrenRenderers == null)
            {
                return;
            }

            for (int i = 0; i < _childrenRenderers.Count; i++)
            {
                Renderer rend = _childrenRenderers[i];
                if (rend == null)
                {
                    continue;
                }

                if (rend.material.HasProperty(ColorProperty))
                {
                    SetMaterialAlpha(rend, ColorProperty, _originAlpha[i]);
                }

                if (rend.material.HasProperty(EmissiveMultiplierProperty))
                {
                    rend.material.SetFloat(EmissiveMultiplierProperty, _originEmissiveMultiplier[i]);
                }

                if (rend.material.HasProperty(EmissionProperty))
                {
                    rend.material.SetColor(EmissionProperty, _originEmission[i]);
                }
            }
        }
        #endregion
    }
}
