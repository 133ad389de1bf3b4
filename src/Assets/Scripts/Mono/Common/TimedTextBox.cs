/*
 * Text box that hides itself a set time after each ShowTextBox, counting the timer down by frame
 * time in Update.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public class TimedTextBox : TextBoxBase
    {
        [SerializeField] private float _displayDuration = 3.0f;
        private float _displayTimer;

        private void Update()
        {
            // A zero or negative duration never starts the countdown, so the box stays shown until
            // it is hidden explicitly.
            if (_displayTimer > 0)
            {
                _displayTimer -= Time.deltaTime;
                if (_displayTimer <= 0)
                {
                    HideTextBox();
                }
            }
        }

        public void SetDuration(float duration)
        {
            _displayDuration = duration;
        }

        public override void ShowTextBox(string text)
        {
            base.ShowTextBox(text);

            _displayTimer = _displayDuration;
        }
    }
}
