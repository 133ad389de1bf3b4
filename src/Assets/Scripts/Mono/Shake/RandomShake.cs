/*
 * Shakes a camera with random offsets each frame for a graphic event, then restores its position
 * and marks the event done. The offsets shrink to zero over the last quarter of the shake. If a
 * new shake starts while one is running, the old one is cancelled, the camera is put back and the
 * old event is completed before the new shake begins.
 */
using System.Collections;
using Assets.Scripts.GraphicEvents;
using UnityEngine;

namespace Assets.Scripts.Mono.Shake
{
    public class RandomShake : MonoBehaviour
    {
        private Camera _cam;
        private bool _shaking;
        private Vector3 _shakeHomePos;
        private GraphicEvent _shakeEvent;
        
        public float duration = 0.5f;
        public float magnitude = 0.1f;

        private void Awake()
        {
            _cam = GetComponent<Camera>();
            // Without a Camera on this object, the main camera is used.
            if (_cam == null)
            {
                _cam = Camera.main;
            }
        }

        public void PlayShake(GraphicEvent graphicEvent)
        {
            // Stopping the running coroutine would skip its cleanup, so the cleanup is done here
            // instead: restore the position and finish the interrupted event so its queue is not
            // left waiting.
            StopAllCoroutines();
            if (_shaking)
            {
                _shaking = false;
                _cam.transform.position = _shakeHomePos;
                if (_shakeEvent != null)
                {
                    _shakeEvent.OnEventDone();
                }
            }
            StartCoroutine(Shake(graphicEvent));
        }

        private IEnumerator Shake(GraphicEvent graphicEvent)
        {
            var elapsed = 0.0f;
            var durationReverse = 1/duration;
            var originalCamPos = _cam.transform.position;
            _shakeHomePos = originalCamPos;
            _shakeEvent = graphicEvent;
            _shaking = true;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                var percentComplete = elapsed * durationReverse;
                // The damper stays at 1 until 75 percent of the duration, then falls linearly to
                // 0. For example, at 87.5 percent, 4 × 0.875 − 3 = 0.5, giving a damper of 0.5.
                var damper = 1.0f - Mathf.Clamp(4.0f*percentComplete - 3.0f, 0.0f, 1.0f);

                // map noise to [-1, 1]
                var x = Random.value*2.0f - 1.0f;
                var y = Random.value*2.0f - 1.0f;
                x *= magnitude*damper;
                y *= magnitude*damper;

                // Only x and y move; z keeps its original value.
                _cam.transform.position = new Vector3(x + originalCamPos.x, y + originalCamPos.y, originalCamPos.z);
                yield return null;
            }

            // The camera returns to its exact starting position before the event is reported done.
            _cam.transform.position = originalCamPos;
            _shaking = false;

            if (graphicEvent != null)
            {
                graphicEvent.OnEventDone();
            }
        }
    }
}
