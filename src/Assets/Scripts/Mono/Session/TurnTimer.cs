/*
 * Shows turn countdown progress by moving this object's material cutoff from the start value to
 * the end value, and plays the timer sound once time has elapsed.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    public class TurnTimer : MonoBehaviour
    {
        [SerializeField]
        private float _startValue = 0.95f;

        [SerializeField]
        private float _endValue = 0.1f;

        public void Display(float remainingTime, float totalTime)
        {
            // With totalTime 10: remaining 10 gives 0.95, remaining 5 gives 0.525, remaining 0
            // gives 0.1.
            float value = Mathf.Lerp(_startValue, _endValue, (totalTime - remainingTime) / totalTime);

            transform.GetComponent<Renderer>().material.SetFloat("_Cutoff", value);

            if (!Mathf.Approximately(value, _startValue))
            {
                SoundManager.Instance.PlaySound(GameSound.GameSessionStartTimer);
            }
        }
    }
}
