/*
 * Runs the Steps list one step at a time as a loading sequence, then loads NextSceneName
 * asynchronously. Only the current step is enabled and subscribed, and its completion advances the
 * flow to the next step. A failure calls OnFailure on every step reached so far and shows an error
 * popup; dismissing it restarts from the first step. The object survives the scene load it starts
 * and destroys itself when that load is done, while the loading text shows the latest step message
 * over animated dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono
{
    public class GameFlow : MonoBehaviour
    {
        public List<GameFlowStep> Steps;
        public string NextSceneName;
        public TextMeshProUGUI LoadingText;
        public ProgressBar DownloadingBar;
        public TextMeshProUGUI DownloadingText;
        public float DotApparitionTime;
        

        void Start()
        {
            // Kept alive through the scene change so Update can see the load finish. The index
            // starts at -1 so that the first StartNextStep selects step 0.
            DontDestroyOnLoad(gameObject);
            _currentMessage = string.Empty;
            _currentDotSuffix = " ";
            _dotTimer = DotApparitionTime;
            _currentStepIndex = -1;
            UpdateMessage();
            StartNextStep();
        }

        void Update()
        {
            if (LoadingText != null)
            {
                _dotTimer -= Time.deltaTime;
                if (_dotTimer <= 0f)
                {
                    // The suffix starts as a single space and gains one dot per DotApparitionTime
                    // up to three dots, then resets. Adding the interval to the timer, instead of
                    // resetting it, carries any overshoot into the next interval.
                    if (_currentDotSuffix.Length < 4)
                    {
                        _currentDotSuffix += ".";
                    }
                    else
                    {
                        _currentDotSuffix = " ";
                    }
                    UpdateMessage();
                    _dotTimer += DotApparitionTime;
                }
            }

            if (IsNextSceneLoadingDone)
            {
                Destroy(gameObject);
            }
        }

        private void StartNextStep()
        {
            // Cleared so that a failure after a restart opens a new popup.
            _isFailing = false;
            // The finished step is unsubscribed and disabled so that late events from it cannot
            // advance or fail the flow.
            if (_currentStep != null)
            {
                _currentStep.StepComplete -= OnStepComplete;
                _currentStep.StepFailure -= OnStepFailure;
                _currentStep.StepMessage -= StepMessageReceivedHandler;
                _currentStep.ProgressBarUpdated -= ProgressBarUpdatedHandler;
                _currentStep.enabled = false;
            }

            _currentStepIndex++;
            DownloadingBar.gameObject.SetActive(false);

            // All steps are done. The last step stays stored but disabled, and the download bar
            // stays hidden.
            if (_currentStepIndex == Steps.Count)
            {
                _loadingOperation = Application.LoadLevelAsync(NextSceneName);
                _loadingOperation.allowSceneActivation = true;
                LoadingText.text = Strings.Get(StringID.INFO_MSG_LOADING_COMPLETE);
                return;
            }

            _currentStep = Steps[_currentStepIndex]; 
            _currentStep.StepComplete += OnStepComplete;
            _currentStep.StepFailure += OnStepFailure;
            _currentStep.StepMessage += StepMessageReceivedHandler;
            _currentStep.ProgressBarUpdated += ProgressBarUpdatedHandler;
            _currentStep.enabled = true;
        }

        private void ProgressBarUpdatedHandler(string newLabel, float percent)
        {
            DownloadingBar.gameObject.SetActive(true);
            DownloadingText.text = newLabel;
            DownloadingBar.SetPercent(percent);
        }

        private bool IsLoadingNextScene
        {
            get
            {
                return _loadingOperation != null;
            }
        }

        private bool IsNextSceneLoadingDone
        {
            get
            {
                return IsLoadingNextScene && _loadingOperation.isDone;
            }
        }

        private void OnStepComplete()
        {
            StartNextStep();
        }

        private void OnStepFailure(string errorMessage)
        {
            // Further failures are ignored until the next StartNextStep, so only one popup opens
            // per run.
            if (_isFailing)
            {
                return;
            }
            _isFailing = true;

            for (var i = 0; i <= _currentStepIndex; i++)
            {
                Steps[i].OnFailure();
            }

            var popup = GenericPopup.OpenPopupError(errorMessage);
            popup.SetDismissAction(PopupErrorDismissedHandler, Strings.Get(StringID.GENERAL_BTN_OK));
        }

        private void StepMessageReceivedHandler(string message)
        {
            _currentMessage = message;
            UpdateMessage();
        }

        private void UpdateMessage()
        {
            LoadingText.text = _currentMessage + "\n" + _currentDotSuffix;
        }

        /// <summary>
        /// Index -1 makes StartNextStep, which also disables the failed step, begin again at step
        /// 0.
        /// </summary>
        private void PopupErrorDismissedHandler()
        {
            _currentStepIndex = -1;
            StartNextStep();
        }

        private string _currentMessage;
        private string _currentDotSuffix;
        private float _dotTimer;
        private bool _isFailing;
        private int _currentStepIndex;
        private GameFlowStep _currentStep;
        private AsyncOperation _loadingOperation;
    }
}
