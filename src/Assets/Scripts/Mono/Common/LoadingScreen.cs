/*
 * Loading overlay that rotates random localized hints on a timer and loops a running rabbid sprite
 * across the screen with iTween. Awake loads the hint tables and computes the run limits, and
 * OnEnable picks a hint and starts the first run. Each iTween run calls RunEnded when it finishes,
 * which starts the next run. Show and ActivateBackButton control visibility, and hiding resets the
 * back button and the waiting message.
 */
using Assets.Scripts.Localization;
using System;
using System.Collections;
using TMPro;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    public class LoadingScreen : MonoBehaviour
    {
        private const string TapTriggerKey = "OnTap";

        /// <summary>
        /// Sizes of the three hint tables, filled by 1-based number in InitHints.
        /// </summary>
        private const int HintsCount = 50;
        private const int NeutralHintsCount = 25;
        private const int UselessHintsCount = 25;
        /// <summary>
        /// 1-based hint number that SetNextHint replaces with index 0.
        /// </summary>
        private const int TEMP_DISABLED_HINT = 43;
        private const int MenuLoadingScreenLayerId = 11;

        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private TextMeshProUGUI _tipText;
        [SerializeField]
        private TextMeshProUGUI _waitingMessage;
        [SerializeField]
        private RectTransform _runningRabbid;
        [SerializeField]
        private float _timeBeforeNewHint;
        [SerializeField]
        private float _runningRabbidSpeed;

        private Animator _runningRabbidAnimator;
        private TapGesture _runningRabbidTapGesture;
        private string[] _hints;
        private string[] _neutralHints;
        private string[] _uselessHints;
        private string _defaultWaitingMessage;
        private float _nextHintTimer;
        private Vector3 _runningRabbidLeftPos;
        private Vector3 _runningRabbidRightPos;
        private float _runTime;
        private bool _isRunning;

        /// <summary>
        /// Always true, so RunEnded restarts the run every time and the loop never stops.
        /// </summary>
        private bool ShouldRun => true;

        private void Awake()
        {
            ActivateBackButton(false);
            _defaultWaitingMessage = Strings.Get(StringID.LEADERBOARD_SCREEN_LOADING);
            ShowDefaultWaitingMessage();
            InitHints();
            InitRunningRabbidLimits();
            _isRunning = false;
            _runningRabbidAnimator = _runningRabbid.GetComponentInChildren<Animator>();
            _runningRabbidTapGesture = _runningRabbid.GetComponentInChildren<TapGesture>();

            // Applied to the whole hierarchy, so child objects render on the same layer.
            gameObject.SetLayerRecursively(MenuLoadingScreenLayerId);
            gameObject.EnableBestCanvasScaler();
        }

        private void Update()
        {
            UpdateHints();
        }

        private void OnEnable()
        {
            SetNextHint();
            _runningRabbidTapGesture.Tapped += OnRunningRabbidTapped;
            // Only the first enable starts a run; _isRunning never returns to false, so
            // re-enabling does not start a second loop.
            if (!_isRunning)
            {
                StartRun();
            }
        }

        private void OnDisable()
        {
            _runningRabbidTapGesture.Tapped -= OnRunningRabbidTapped;
        }

        private void UpdateHints()
        {
            // Counts down the seconds left before the next hint.
            _nextHintTimer -= Time.deltaTime;
            if (_nextHintTimer <= 0f)
            {
                SetNextHint();
            }
        }

        private void InitHints()
        {
            _hints = new string[HintsCount];
            for (int i = 0; i < HintsCount; ++i)
            {
                // Hint numbers start at 1, so index i holds hint i + 1.
                _hints[i] = Strings.GetLocalizedHint(i + 1);
            }

            _neutralHints = new string[NeutralHintsCount];
            for (int i = 0; i < NeutralHintsCount; ++i)
            {
                _neutralHints[i] = Strings.GetLocalizedNeutralHint(i + 1);
            }

            _uselessHints = new string[UselessHintsCount];
            for (int i = 0; i < UselessHintsCount; ++i)
            {
                _uselessHints[i] = Strings.GetLocalizedUselessHint(i + 1);
            }

            // The disabled hint sits at index TEMP_DISABLED_HINT - 1 because the array is
            // zero-based.
            Debug.LogFormat("One hint will be disabled: {0}", _hints[TEMP_DISABLED_HINT - 1]);
        }

        private void InitRunningRabbidLimits()
        {
            RectTransform myRectTransform = GetComponent<RectTransform>();
           
            // Extends each limit by half the rabbid's width beyond the rect edges: a rect from
            // -400 to 400 and a width of 100 give -450 to 450, and at a speed of 300 a run takes
            // 900 / 300 = 3 seconds.
            float rabbidHalfWidth = _runningRabbid.sizeDelta.x * 0.5f;
            float minX = myRectTransform.rect.xMin - rabbidHalfWidth;
            float maxX = myRectTransform.rect.xMax + rabbidHalfWidth;
            float yPos = _runningRabbid.localPosition.y;
            float zPos = _runningRabbid.localPosition.z;
            _runningRabbidLeftPos = new Vector3(minX, yPos, zPos);
            _runningRabbidRightPos = new Vector3(maxX, yPos, zPos);

            _runTime = (maxX - minX) / _runningRabbidSpeed;
        }

        private void StartRun()
        {
            _runningRabbid.localPosition = _runningRabbidLeftPos;
            // iTween calls RunEnded by name on this object once the linear move finishes, which
            // chains the next run.
            Hashtable args = iTween.Hash("position", _runningRabbidRightPos, "time", _runTime, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "RunEnded", "oncompletetarget", gameObject);
            iTween.MoveTo(_runningRabbid.gameObject, args);
            _isRunning = true;
        }

        /// <summary>
        /// Invoked by iTween through the "oncomplete" message, not directly.
        /// </summary>
        private void RunEnded()
        {
            if (ShouldRun)
            {
                StartRun();
            }
            else
            {
                _isRunning = false;
            }
        }

        private void OnRunningRabbidTapped(object sender, EventArgs args)
        {
            _runningRabbidAnimator.SetTrigger(TapTriggerKey);
        }

        public void RegisterBackButtonClickedEvent(UnityAction handler)
        {
            _backButton.onClick.AddListener(handler);
        }

        public void Show(bool on)
        {
            gameObject.SetActive(on);
            if (!on)
            {
                ActivateBackButton(false);
                // Hiding drops every listener, so callers must call RegisterBackButtonClickedEvent
                // again before each show.
                _backButton.onClick.RemoveAllListeners();
                ShowDefaultWaitingMessage();
            }
        }

        public void ActivateBackButton(bool on)
        {
            _backButton.gameObject.SetActive(on);
        }        

        public void ShowWaitingMessage(string msg, Color color)
        {
            _waitingMessage.text = msg;
            _waitingMessage.color = color;
        }

        public void ShowDefaultWaitingMessage()
        {
            ShowWaitingMessage(_defaultWaitingMessage, Color.white);
        }

        private void SetNextHint()
        {
            string[] hintArray = GetRandomHintArray();
            // The integer Range excludes its upper bound, so the index is always valid for the
            // chosen array.
            int hintIdx = UnityEngine.Random.Range(0, hintArray.Length);
            // The check applies to whichever array was picked, but only the 50-entry main table is
            // long enough to reach index 42; the replacement is always index 0.
            if (hintIdx == TEMP_DISABLED_HINT - 1)
            {
                Debug.LogFormat("Skipping hint {0}", hintArray[hintIdx]);
                hintIdx = 0;
            }

            _tipText.text = hintArray[hintIdx];
            _nextHintTimer = _timeBeforeNewHint;
        }

        private string[] GetRandomHintArray()
        {
            float value = UnityEngine.Random.value;
            // Gives a 25% chance of useless hints, 25% of neutral hints and 50% of the main table.
            if (value < 0.25f) return _uselessHints;
            else if (value < 0.5f) return _neutralHints;
            return _hints;
        }
    }
}
