/*
 * Shows a class level and the XP progress within it, and animates the bar across level boundaries.
 * AnimateProgressBarTo either queues a fill to 100% followed by a level-up step, or, when the
 * level already matches, a final fill to the target ratio. Each queued coroutine waits until no
 * iTween is running on this object before it acts. The level-up step raises the level, resets the
 * bar to zero XP and calls AnimateProgressBarTo again, repeating until the levels match. The
 * callback stored on the outermost call runs once, after the final fill completes.
 */
using System;
using System.Collections;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Common
{
    public class LevelWidgetExtended : ProgressBar
    {
        [SerializeField]
        private TextMeshProUGUI _levelText;

        /// <summary>
        /// Level and XP currently represented; SetValues and UpdateLevelWidget(int, int) write
        /// them.
        /// </summary>
        private int _level;
        private int _xpInLevel;
        /// <summary>
        /// Completion callback held across the recursive level-up calls until the final fill
        /// finishes.
        /// </summary>
        private UnityAction _callBackFunction;
        /// <summary>
        /// Set only on the same-level branch, so OnAnimationComplete runs the callback after the
        /// last fill and not after the intermediate 100% fills.
        /// </summary>
        private bool _isLastAnimation;

        public EventHandler<EventArgs> LeveledUp;

        public void UpdateLevelWidget(CharacterClassType classType)
        {
            var classLevel = Menu.GetLevelOfClass(classType);
            var xpInLevel = Menu.GetXpInLevelOfClass(classType);
            SetValues(classLevel, xpInLevel);
            SetPercent(ComputeRatio(classLevel, xpInLevel));
            _levelText.text = classLevel.ToString();
        }

        public void AnimateProgressBarTo(int targetLevel, int targetXpInLevel, UnityAction callBack = null)
        {
            // Recursive calls from QueueAnimateLevelUp pass no callback, so a pending one is kept
            // rather than overwritten with null.
            if (_callBackFunction == null)
            {
                _callBackFunction = callBack;
            }

            if (targetLevel != _level)
            {
                // animate to 100%
                StartCoroutine(QueueAnimateTo(1f));
                // animate to new level
                StartCoroutine(QueueAnimateLevelUp(targetLevel, targetXpInLevel));
            }
            else
            {
                _isLastAnimation = true;
                StartCoroutine(QueueAnimateTo(ComputeRatio(targetLevel, targetXpInLevel)));
                // The stored values jump to the target now, while the bar is still catching up
                // visually.
                SetValues(targetLevel, targetXpInLevel);
            }
        }

        IEnumerator QueueAnimateLevelUp(int targetLevel, int targetXpInLevel)
        {
            while (iTween.Count(this.gameObject) != 0)
            {
                yield return null;
            }

            // Pre-increment moves to the next level and starts it at zero XP, e.g. level 3 with
            // target 5 becomes 4 and then recurses.
            UpdateLevelWidget(++_level, 0);
            SoundManager.Instance.PlaySound(GameSound.EndGameXPLevelUpGainLevel);
            AnimateProgressBarTo(targetLevel, targetXpInLevel);
        }

        IEnumerator QueueAnimateTo(float ratio)
        {
            while (iTween.Count(this.gameObject) != 0)
            {
                yield return null;
            }

            SoundManager.Instance.PlaySound(GameSound.EndGameXPLevelUpBarStart);
            // LeveledUp is raised at the start of every queued fill, including the final
            // same-level one.
            OnLevelUp();
            AnimateTo(ratio);
        }

        private void OnLevelUp()
        {
            LeveledUp?.Invoke(this, new EventArgs());
        }

        public void UpdateLevelWidget(int level, int xpInLevel)
        {
            _level = level;
            _xpInLevel = xpInLevel;
            SetPercent(ComputeRatio(_level, _xpInLevel));
            _levelText.text = level.ToString();
        }

        private float ComputeRatio(int level, int xpInLevel)
        {
            // The cast avoids integer division, e.g. 50 XP with 200 needed gives 0.25.
            return (float) xpInLevel / Globals.XpNeedToLevelUp(level);
        }

        private void SetValues(int level, int xpInLevel)
        {
            _level = level;
            _xpInLevel = xpInLevel;
        }

        protected override void OnAnimationComplete()
        {
            SoundManager.Instance.PlaySound(GameSound.EndGameXPLevelUpBarStop);
            if (_isLastAnimation && _callBackFunction != null)
            {
                // The callback is cleared before it runs, so a callback that starts a new
                // animation can register its own.
                var lastAction = _callBackFunction;
                _callBackFunction = null;
                _isLastAnimation = false;
                lastAction();
            }
        }
    }
}
