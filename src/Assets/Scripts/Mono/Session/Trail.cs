/*
 * Moves a head object along a Bezier curve over a set duration, forward or backward, and feeds
 * each eased position to a BezierCurveTrail on the head so a trail follows it. Play or ReversePlay
 * re-runs Start to find the curve and trail components, resets the trail and sets one direction
 * flag. Update then steps a 0 to 1 progress value each frame, maps it through the chosen easing
 * and places the head on the curve. At the end of the run the head-arrived callback fires once.
 * When the trail reports its tail has arrived, the trail is reset and the tail-arrived callback
 * fires once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Mono.Session
{
    public class Trail : MonoBehaviour
    {
        public float Duration = 0.5f;
        public GameObject TrailHead;
        public GameObject BezierCurveHolder;
        [HideInInspector]
        public BezierCurve Bc = null;
        private BezierCurveTrail m_BCTrail = null;
        public bool _easeIn = false;
        public bool _easeOut = false;
        public ParticleSystem _TrailParticle;

        private float _curvePercent = 0;
        private float _relativeSpeed = 0;
        private float _easing = 0;
        private bool _play = false;
        private bool _reversePlay = false;
        private UnityAction _headArrivedCallback = null;
        private UnityAction _tailArrivedCallback = null;

        // Use this for initialization
        void Start()
        {
            // Progress gained per second; the default Duration of 0.5 gives 2, so a full run takes
            // half a second.
            _relativeSpeed = 1.0f / Duration;

            Bc = BezierCurveHolder.GetComponent<BezierCurve>();

            if (Bc == null)
            {
                Debug.LogError("BezierCurve not found on GameObject : " + BezierCurveHolder.name);
            }

            m_BCTrail = TrailHead.GetComponent<BezierCurveTrail>();

            if (m_BCTrail != null)
            {
                m_BCTrail.enabled = true;
            }
            else
            {
                Debug.LogError("BCTrail not found on this object");
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_play)
            {
                // The run ends at 0.999 rather than 1 because progress moves in frame-sized steps.
                if (_curvePercent < 0.999f)
                {
                    // With speed 2 and a 0.016 s frame, progress grows by 0.032.
                    _curvePercent += _relativeSpeed * Time.deltaTime;

                    // Neither flag means linear motion, both mean EaseInOut, and one alone picks
                    // EaseIn or EaseOut.
                    if (!_easeIn && !_easeOut)
                    {
                        _easing = _curvePercent;
                    }
                    else
                    {
                        if (_easeIn && _easeOut)
                        {
                            _easing = EaseInOut(0, 1, _curvePercent);
                        }
                        else
                        {
                            if (_easeIn)
                            {
                                _easing = EaseIn(0, 1, _curvePercent);
                            }
                            else
                            {
                                if (_easeOut)
                                {
                                    _easing = EaseOut(0, 1, _curvePercent);
                                }
                            }
                        }
                    }

                    // Each frame adds the eased position to the trail, so the trail samples follow
                    // the head's eased path.
                    m_BCTrail.AddElement(_easing);
                }
                else
                {
                    // On the arrival frame no element is added and _easing keeps the previous
                    // frame's value.
                    TrailHeadArrived();
                }

                // The head is placed at the eased point, not the raw progress.
                TrailHead.transform.position = Bc.GetPointAt(_easing);
            }

            if (_reversePlay)
            {
                // The reverse run mirrors the forward one, counting down from 1 and ending once
                // progress reaches 0.001 or less.
                if (_curvePercent > 0.001f)
                {
                    _curvePercent -= _relativeSpeed * Time.deltaTime;

                    if (_easeIn && _easeOut)
                    {
                        _easing = EaseInOut(0, 1, _curvePercent);
                    }
                    else if (_easeIn)
                    {
                        _easing = EaseIn(0, 1, _curvePercent);
                    }
                    else if (_easeOut)
                    {
                        _easing = EaseOut(0, 1, _curvePercent);
                    }
                    else
                    {
                        _easing = _curvePercent;
                    }

                    m_BCTrail.AddElement(_easing);
                }
                else
                {
                    TrailHeadArrived();
                }

                TrailHead.transform.position = Bc.GetPointAt(_easing);
            }
        }

        private float EaseIn(float startValue, float endValue, float currentTime)
        {
            currentTime = Mathf.Clamp01(currentTime);
            // Cubic ease-in: an input of 0.5 gives 0.125.
            float value = startValue + (endValue - startValue) * Mathf.Pow(currentTime, 3);

            return (value);
        }

        private float EaseOut(float startValue, float endValue, float currentTime)
        {
            currentTime = Mathf.Clamp01(currentTime);
            // Cubic ease-out: an input of 0.5 gives (-0.5)^3 + 1 = 0.875.
            float value = startValue + (endValue - startValue) * (Mathf.Pow(currentTime - 1, 3) + 1);

            return (value);
        }

        private float EaseInOut(float startValue, float endValue, float currentTime)
        {
            currentTime = Mathf.Clamp01(currentTime);
            float value;
            // The input is doubled so each half of the range maps onto a full cubic curve.
            float realCurrentTime = currentTime * 2;
            // An input of 0.25 gives 0.5^3 * 0.5 = 0.0625.
            if (currentTime < 0.5f)
            {
                value = startValue + (endValue - startValue) * Mathf.Pow(realCurrentTime, 3) * 0.5f;
            }
            else
            {
                // An input of 0.75 gives (1.5 - 2)^3 = -0.125, then (-0.125 + 2) * 0.5 = 0.9375;
                // both branches give 0.5 at 0.5.
                realCurrentTime -= 2;
                value = startValue + (endValue - startValue) * 0.5f * (Mathf.Pow(realCurrentTime, 3) + 2);
            }

            return (value);
        }

        public void Play()
        {
            PlayInternal(null, null, false);
        }

        public void Play(UnityAction headArrivedCallback, UnityAction tailArrivedCallback)
        {
            PlayInternal(headArrivedCallback, tailArrivedCallback, false);
        }

        public void ReversePlay(UnityAction headArrivedCallback, UnityAction tailArrivedCallback)
        {
            PlayInternal(headArrivedCallback, tailArrivedCallback, true);
        }

        private void PlayInternal(UnityAction headArrivedCallback, UnityAction tailArrivedCallback, bool reverse)
        {
            // Start runs again so the components are looked up and the speed is recomputed from
            // the current Duration before every run.
            Start();

            // A reverse run starts at the curve's end and counts down.
            _curvePercent = reverse ? 1 : 0;

            TrailHead.transform.position = Bc.GetPointAt(_curvePercent);
            m_BCTrail.Reset();
            m_BCTrail.AddElement(_curvePercent);
            // The tail handler is registered again on each run.
            m_BCTrail.SetTailArrivedCallback(TrailTailArrivedHandler);

            if (_TrailParticle != null)
            {
                _TrailParticle.Play();
            }

            // Only one of the two direction flags is set, so Update moves in one direction.
            _play = !reverse;
            _reversePlay = reverse;

            _headArrivedCallback = headArrivedCallback;
            _tailArrivedCallback = tailArrivedCallback;
        }

        private void TrailHeadArrived()
        {
            // Clearing both flags stops Update from moving the head.
            _play = false;
            _reversePlay = false;

            m_BCTrail.UnlockTailCallback();

            if (_headArrivedCallback != null)
            {
                _headArrivedCallback.Invoke();
                // The callback is cleared after it runs, so it fires only once per run.
                _headArrivedCallback = null;
            }
        }

        private void TrailTailArrivedHandler()
        {
            // The trail is cleared before the caller's callback runs.
            m_BCTrail.Reset();

            if (_tailArrivedCallback != null)
            {
                _tailArrivedCallback.Invoke();
                _tailArrivedCallback = null;
            }
        }
    }
}
