/*
 * Animates an end-of-turn countdown by driving a "_Cutoff" shader value on this object's RawImage
 * material and moving a particle trail head along a Bezier curve. Play enables the component, runs
 * Initialize to cache components and the start time, then updates once. When AutoUpdate is set,
 * each frame turns elapsed time into 0–1 progress, and UpdateTimerValue eases it and applies it to
 * both the material and the trail. Initialize must have run before UpdateTimerValue, OnDisable or
 * Reset, because they use the cached material directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.FX
{
	public class FX_EndTurnTimer_UI : MonoBehaviour {
		public GameObject TrailHead;
		public GameObject BezierCurveHolder;
		[HideInInspector]
		public BezierCurve Bc;

		public float _startTimer;
		public float _timer;
		public Shader _timedShader;
		public bool _easeIn;
		public bool _easeOut;
    	public bool AutoUpdate;

		private Material _timerMaterial;
		private Shader _timerShader;
		private ParticleSystem _timerParticle;

		private float _curvePercent;
		private float _relativeSpeed;

		private float _time;
		private float _startTimerValue;

		public void Initialize()
        {
            // Turns elapsed seconds into progress: with _timer = 10, each second adds 0.1.
            _relativeSpeed = 1f / _timer;
            Bc = BezierCurveHolder.GetComponent<BezierCurve>();

            if (Bc == null)
            {
                Debug.LogError("BezierCurve not found on GameObject : " + BezierCurveHolder.name);
                return;
            }

            _timerParticle = TrailHead.GetComponent<ParticleSystem>();
			if (_timerParticle == null)
			{
				Debug.LogError( "Particle System not found on GameObject : " + TrailHead.name );
			}
            RawImage rimage = gameObject.GetComponent<RawImage>();
            _timerMaterial = rimage.material;
            _timerShader = _timerMaterial.shader;
            // The countdown starts _startTimer seconds after this call, so progress stays at 0
            // during that delay.
            _startTimerValue = Time.time + _startTimer;
            TrailHead.transform.position = Bc.GetPointAt(0f);
            _timerMaterial.SetFloat("_Cutoff", 1.0f);
        }

		void OnEnable()
		{
            if (_timerParticle != null && !_timerParticle.isPlaying)
            {
                _timerParticle.Play();
            }
            if (_timerMaterial != null)
            {
                _timerMaterial.SetFloat("_Cutoff", 0f);
            }
        }
		void OnDisable()
		{
            if (_timerParticle != null && _timerParticle.isPlaying)
            {
                _timerParticle.Stop();
            }
            _timerMaterial.SetFloat("_Cutoff", 1f);
        }


        void Update()
		{
            if (!AutoUpdate)
                return;

			_time = Time.time;
			// The image is animated only while its material uses the configured timed shader.
			if (_timerShader == _timedShader)
			{
				// Lerp clamps to 0–1. For example, with a start at 102 s and speed 0.1, a time of
				// 107 s gives 0.5, and any time before 102 s gives 0.
				UpdateTimerValue(Mathf.Lerp( 0f, 1f, (_time - _startTimerValue) * _relativeSpeed));
			}
		}

		public void UpdateTimerValue(float cutoff)
		{
			if (_easeIn && _easeOut)
			{
				cutoff = EaseInOut(0f, 1f, cutoff);
			}
			else if (_easeIn)
			{
				cutoff = EaseIn(0f, 1f, cutoff);
			}
			else if (_easeOut)
			{
				cutoff = EaseOut(0f, 1f, cutoff);
			}

			_timerMaterial.SetFloat("_Cutoff", cutoff);

			// The eased cutoff is also the curve parameter, so the trail head stays in step with
			// the shader fill.
			TrailHead.transform.position = Bc.GetPointAt(cutoff);
		}

		float EaseIn(float startValue, float endValue, float currentTime)
		{
			currentTime = Mathf.Clamp01(currentTime);
			// Cubic ease-in: an input of 0.5 gives 0.125.
			float value = startValue + (endValue - startValue) * Mathf.Pow(currentTime, 3f);
			return value;
		}

		float EaseOut(float startValue, float endValue, float currentTime)
		{
			currentTime = Mathf.Clamp01(currentTime);
			// Cubic ease-out: an input of 0.5 gives (−0.5)³ + 1 = 0.875.
			float value = startValue + (endValue - startValue) * (Mathf.Pow(currentTime - 1f, 3f) + 1f);
			return value;
		}

		float EaseInOut(float startValue, float endValue, float currentTime)
		{
			currentTime = Mathf.Clamp01(currentTime);
			float value;
			float currentValue = currentTime * 2f;

			// Each half compresses a cubic into 0–0.5 or 0.5–1. For example, 0.25 gives 0.0625,
			// and 0.75 gives 0.5·((−0.5)³ + 2) = 0.9375.
			if (currentTime < 0.5f)
			{
				value = startValue + (endValue - startValue) * Mathf.Pow(currentValue, 3f) * 0.5f;
			}
			else
			{
				currentValue -= 2f;
				value = startValue + (endValue - startValue) * 0.5f * (Mathf.Pow(currentValue, 3f) + 2f);
			}

			return value;
		}

		public void Play()
		{
			// Enabling first runs OnEnable. After that, Initialize sets the cutoff to 1, and the
			// update may replace that value.
			this.enabled = true;
			Initialize();
			Update();//ao inicializar já realiza o primeiro update
		}

		public void Reset()
		{
			this.enabled = false;
			_timerMaterial.SetFloat("_Cutoff", 0f);
		}
	}
}
