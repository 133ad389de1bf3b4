/*
 * Drives the end-game XP panel: a level widget animates the XP bar, and fireworks play each time
 * it reports a level-up. A second animation can be queued in advance. When the first bar animation
 * completes, the panel shows the VIP sign, waits one second and animates to the queued values.
 * Only when nothing is queued does the tap-to-continue text appear. Opening and closing go through
 * Animator triggers, with a callback stored until OnAnimationEnded runs it.
 */
using System.Collections;
using Assets.Scripts.Mono.Common;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Session
{
    public class XpPopup : MonoBehaviour
    {
        [SerializeField]
        private LevelWidgetExtended _xpUpdatePrefab;

        [SerializeField]
        private RectTransform _xpUpdateHelper;

        [SerializeField]
        private GameObject _vipSign;

        [SerializeField]
        private GameObject _tapToContinueText;

        [SerializeField]
        private ParticleSystem _winFx;
        
        private LevelWidgetExtended _xpWidget;
        private UnityAction _callbackAction;

        /// <summary>
        /// -1 marks that no second animation is queued; any other value in both fields means one is
        /// pending.
        /// </summary>
        private int _secondAnimLevel = -1;
        private int _secondAnimXp = -1;

        private void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            // The widget is created from the prefab and placed using the helper rect, and the VIP
            // sign and tap text start hidden.
            _xpWidget = Instantiate(_xpUpdatePrefab);
            _xpWidget.GetComponent<RectTransform>().SetParentAsRectOrigin(_xpUpdateHelper);
            _vipSign.SetActive(false);
            _tapToContinueText.SetActive(false);
        }

        public void UpdateLevelWidget(int level, int xp)
        {
            _xpWidget.UpdateLevelWidget(level, xp);
        }

        public void AnimateProgressBarTo(int level, int xp)
        {            
            _xpWidget.AnimateProgressBarTo(level, xp, ProgressbarAnimationCompleteHandler);
            // Subscribes the fireworks handler on every call, including the queued bonus
            // animation.
            _xpWidget.LeveledUp += LevelUpHandler;
        }

        private void LevelUpHandler(object sender, System.EventArgs e)
        {
            PlayFireworksFx();
        }

        public void EnqueueAnimation(int level, int xp)
        {
            _secondAnimLevel = level;
            _secondAnimXp = xp;
        }

        /// <summary>
        /// Runs when the bar finishes. A pending second animation is consumed and cleared here, so
        /// it plays only once, after which the next completion shows the tap text.
        /// </summary>
        private void ProgressbarAnimationCompleteHandler()
        {
            if (_secondAnimLevel != -1 &&
                _secondAnimXp != -1)
            {
                DisplayVipSign();
                StartCoroutine(AnimateBonus(_secondAnimLevel, _secondAnimXp));
                _secondAnimLevel = -1;
                _secondAnimXp = -1;
            }
            else
            {
                _tapToContinueText.SetActive(true);
            }
        }
        
        private void PlayFireworksFx()
        {
            if (_winFx != null)
            {
                _winFx.Play();
            }
        }

        private void DisplayVipSign()
        {
            _vipSign.SetActive(true);
        }

        private IEnumerator AnimateBonus(int level, int xp)
        {
            // A one-second pause separates the VIP sign appearing from the bonus bar animation
            // starting.
            yield return new WaitForSeconds(1);
            AnimateProgressBarTo(level, xp);
        }

        /// <summary>
        /// The tap text becomes active only after the last bar animation, so this reports that the
        /// XP sequence is over.
        /// </summary>
        public bool IsTapTextActive()
        {
            return _tapToContinueText.activeSelf;
        }

        public void AnimateIn(UnityAction animationCallback)
        {
            // Sets the opening trigger on the Animator and stores the callback, which runs later
            // when OnAnimationEnded is called.
            gameObject.GetComponent<Animator>().SetTrigger("BeginAnimation");
            _callbackAction = animationCallback;
        }

        public void AnimateOut(UnityAction animationCallback)
        {
            gameObject.GetComponent<Animator>().SetTrigger("HasToClose");
            _callbackAction = animationCallback;
        }

        public void OnAnimationEnded()
        {
            // Needs a callback stored by AnimateIn or AnimateOut; it is cleared after running, so
            // a second call without a new one would throw.
            _callbackAction();
            _callbackAction = null;
        }

        public void OnStartPanelApparitation()
        {
            SoundManager.Instance.PlaySound(GameSound.EndGamePanelXpSub);
        }
    }
}
