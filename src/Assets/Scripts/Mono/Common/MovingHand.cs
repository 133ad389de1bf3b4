/*
 * Runs a looping hint animation in which a hand slides in from off screen to a start point, pauses
 * in its pressed pose, moves to an end point, and then either fades out and repeats or slides in
 * again. iTween drives each step, and ArrivalEnded, MoveEnded and FadeEnded are the completion
 * callbacks that chain one tween to the next. StartMove stores the path, speed and origin in
 * fields that every later step reads, so it must run before the sequence starts. The class can
 * also place an optional indication text relative to the path.
 */
using System.Collections;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class MovingHand : HandBase
    {
        private const float ArrivalTime = 0.6f;
        private const float PauseDuration = 0.3f;
        /// <summary>
        /// Horizontal offsets of the indication text from the path start, chosen by screen aspect
        /// ratio in ShowIndicationText.
        /// </summary>
        private const float DecalX169 = 300;
        private const float DecalX43 = 200;

        [SerializeField]
        private ScreenPosition _handOrigin = ScreenPosition.BottomCenter;

        [SerializeField]
        private float _speed;

        [SerializeField]
        private bool _fadingOut;
        [SerializeField]
        private float _fadingDuration;

        [SerializeField]
        private TextMeshProUGUI _indicationText;

        private Vector3 _from;
        private Vector3 _to;
        private float _moveDuration;
        /// <summary>
        /// Counts finished fade cycles only, so it stays at zero when fading out is off.
        /// </summary>
        private int _loopsCount;

        public int LoopsCount {
            get { return _loopsCount;  } 
        }

        //--------------------------------

        private void Awake()
        {
            // Keeps the hand idle and the text hidden until StartMove is called.
            Stop();
            HideIndicationText();
        }

        public void StartMove()
        {
            // Reuses the path stored by an earlier call; before any such call _from and _to are
            // both zero.
            StartMove(_from, _to, _handOrigin, _speed, _fadingOut);
        }

        public void StartMove(Vector3 from, Vector3 to)
        {
            StartMove(from, to, _handOrigin, _speed, _fadingOut);
        }

        public void StartMove(Vector3 from, Vector3 to, ScreenPosition origin, float speed, bool fadeOut)
        {
            // The object is activated first so that its tweens and coroutines can run.
            gameObject.SetActive(true);
            transform.position = from;

            _from = from;
            _to = to;
            _speed = speed;
            // Duration comes from path length and speed: a move from (0,0) to (300,400) at speed
            // 1000 covers 500 units in 0.5 s.
            _moveDuration = Vector3.Distance(_from, _to) / _speed;
            _handOrigin = origin;
            _fadingOut = fadeOut;

            _loopsCount = 0;

            LaunchSequence();
        }

        public override void Stop()
        {
            iTween.Stop(Hand.gameObject);
            StopCoroutine("CoLaunchMove");
            base.Stop();
        }

        //-------- SEQUENCE --------


        private void LaunchSequence()
        {
            // If the hand is already pressed, the slide-in is skipped and the hand starts directly
            // at _from.
            if (!Pressing)
            {
                LaunchArrival();
            }
            else
            {
                LaunchMove();
            }
        }

        private void LaunchArrival()
        {
            SetPressing(false);

            // Place hand offscreen
            Vector3 fromPosition = _from;

            // Only one axis is pushed off screen, one sprite size past the edge of a
            // screen-centred coordinate system; any other origin leaves the hand at _from, so no
            // slide is visible.
            switch (_handOrigin)
            {
                case ScreenPosition.MiddleLeft:
                    fromPosition.x = -ScreenUtils.HalfScreenWidth - Hand.sprite.rect.width;
                    break;
                case ScreenPosition.BottomCenter:
                    fromPosition.y = -ScreenUtils.HalfScreenHeight - Hand.sprite.rect.height;
                    break;
                case ScreenPosition.TopCenter:
                    fromPosition.y = ScreenUtils.HalfScreenHeight + Hand.sprite.rect.height;
                    break;
            }

            Hand.transform.position = fromPosition;
            // Restores opacity in case an earlier fade left the hand fully transparent.
            Hand.SetAlpha(1);

            // Launch arrival
            Hashtable args = iTween.Hash("position", _from, "time", ArrivalTime, "oncomplete", "ArrivalEnded", "oncompletetarget", gameObject);
            // The tween runs on Hand, but oncompletetarget sends the ArrivalEnded callback to this
            // object.
            iTween.MoveTo(Hand.gameObject, args);
        }

        private void LaunchMove()
        {
            Hand.transform.position = _from;
            Hand.SetAlpha(1);
            Hashtable args = iTween.Hash("position", _to, "time", _moveDuration, "oncomplete", "MoveEnded", "oncompletetarget", gameObject);
            iTween.MoveTo(Hand.gameObject, args);
        }

        private void LaunchFading()
        {
            // The fade is shown in the released pose.
            SetPressing(false);
            Hand.SetAlpha(1);
            Hashtable args = iTween.Hash("alpha", 0f, "time", _fadingDuration, "oncomplete", "FadeEnded",
                "oncompletetarget", gameObject);
            iTween.FadeTo(Hand.gameObject, args);
        }


        public void ShowCurrentIndicationText()
        {
            // Reveals the text only if text has already been set, for example by
            // ShowIndicationText.
            if (!string.IsNullOrEmpty(_indicationText.text))
            {
                _indicationText.gameObject.SetActive(true);
            }
        }

        public void ShowIndicationText(string txt)
        {
            _indicationText.gameObject.SetActive(true);
            _indicationText.text = txt;

			// Position at the right of the hand path or 140 pixels below the hand
			Vector3 pos = new Vector3();
			// A mostly horizontal path, such as (-200,0) to (200,50), puts the text at (0,-140),
			// under the middle of the path.
			if(Mathf.Abs(_from.x - _to.x) > Mathf.Abs(_from.y - _to.y)) {
				pos.x = (_from.x + _to.x) * 0.5f;
				pos.y = _from.y - 140;
			} else {
				pos.x = _from.x + (ScreenUtils.Is169OrAlmost ? DecalX169 : DecalX43);
				pos.y = _from.y;
			}
            _indicationText.transform.position = pos;
        }

        public void HideIndicationText()
        {
            _indicationText.gameObject.SetActive(false);
        }


        private IEnumerator CoLaunchMove()
        {
            // Holds the pressed pose for PauseDuration before the move starts.
            SetPressing(true);
            yield return new WaitForSeconds(PauseDuration);
            LaunchMove();
        }

        // On arrival end
        private void ArrivalEnded()
        {
            StartCoroutine(CoLaunchMove());
        }

        // On move end
        private void MoveEnded()
        {
            if (_fadingOut)
            {
                LaunchFading();
            }
            else
            {
                // Without fading, the loop restarts from the slide-in and LoopsCount is never
                // increased.
                LaunchArrival();
            }
        }

        // On fading end
        private void FadeEnded()
        {
            ++_loopsCount;
            LaunchSequence();
        }
    }
}
