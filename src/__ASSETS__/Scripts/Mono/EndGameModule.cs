/*
 * Shows the end-of-match screen from a GameResultInfos: Init activates the object, picks the win
 * or lose header, fills the coin reward panel, sets up a rank widget for ranked fights and fires
 * animator triggers plus the matching particle effect. The public handlers work from the state
 * Init stored: once the panel animation completes, the rank widget animates from before-game to
 * after-game rank, stars and position. The skip button starts the close animation, and
 * OnCloseAnimationEnded then raises SkipScreenEvent.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Mono
{
    public class EndGameModule : UIBase
    {
        [SerializeField]
        private Button _skipScreenButton;
        [SerializeField]
        private GameObject _winHeaderGameObject;
        [SerializeField]
        private GameObject _loseHeaderGameObject;
        [SerializeField]
        private GameObject _windowBackGroundGameObject;
        [SerializeField]
        private GameObject _earnCurrencyGameObject;
        [SerializeField]
        private TextMeshProUGUI _earnedCurrencyText;
        [SerializeField]
        private RankWidget _rankWidgetPrefab;
        [SerializeField]
        private Transform _rankWidgetHelper;

        [SerializeField]
        private ParticleSystem _winFx;
        [SerializeField]
        private ParticleSystem _loseFx;

        private RankWidget _rankWidget;
        private GameResultInfos _gameResultInfos;
        /// <summary>
        /// Set when either the coin panel or the rank panel was requested; SkipScreenButtonHandler
        /// uses it to decide whether the window background stays visible while closing.
        /// </summary>
        private bool _isWithPanel;

        public Action SkipScreenEvent { get; set; }

        private bool WasRankedGame
        {
            get { return Menu.CurrentGameMode == GameMode.RankedFight; }
        }

        void Awake()
        {
            // The reward block starts hidden; HandleCoinRewardZone shows it only for a nonzero
            // gain.
            _earnCurrencyGameObject.SetActive(false);
        }

        void OnEnable()
        {
            // Paired with the removal in OnDisable, so repeated enable and disable cycles never
            // stack duplicate click listeners.
            if (_skipScreenButton != null)
            {
                _skipScreenButton.onClick.AddListener(SkipScreenButtonHandler);
            }
        }

        void OnDisable()
        {
            if (_skipScreenButton != null)
            {
                _skipScreenButton.onClick.RemoveListener(SkipScreenButtonHandler);
            }
        }

        /// <summary>
        /// Must run before any of the handlers, since HasWon, the rank widget and _isWithPanel all
        /// come from the data stored here. The zones are filled before the win or lose trigger is
        /// set.
        /// </summary>
        public void Init(GameResultInfos gameResultInfos)
        {
            gameObject.SetActive(true);

            _gameResultInfos = gameResultInfos;

            HandleHeaderZone();
            HandleCoinRewardZone();
            HandleRankWidgetZone();

            gameObject.GetComponent<Animator>().SetTrigger(HasWon ? "HasWin" : "HasLose");

            if (HasWon)
            {
                _winFx.Play();
            }
            else
            {
                _loseFx.Play();
            }
        }

        private void InitRankWidget()
        {
            _rankWidget = Instantiate(_rankWidgetPrefab);
            _rankWidget.transform.SetParentAsOrigin(_rankWidgetHelper);
        }

        /// <summary>
        /// Ranked games get a fresh widget on each Init, first showing the before-game rank, stars
        /// and position; the after-game values are applied later in PanelAnimationCompleteHandler.
        /// </summary>
        private void HandleRankWidgetZone()
        {
            if (WasRankedGame)
            {
                InitRankWidget();
                _rankWidgetHelper.gameObject.SetActive(true);

                _rankWidget.InitWithStars(_gameResultInfos.BeforeGameInfos.Rank, _gameResultInfos.BeforeGameInfos.Stars, _gameResultInfos.BeforeGameInfos.Position);

                _isWithPanel = true;
                gameObject.GetComponent<Animator>().SetTrigger("HasToDisplayPanel");
            }
            else
            {
                _rankWidgetHelper.gameObject.SetActive(false);
            }
        }

        private void HandleCoinRewardZone()
        {
            _earnedCurrencyText.text = _gameResultInfos.CurrencyMainGain.ToString();

            // Any nonzero gain, negative included, shows the panel and its background; zero still
            // writes "0" to the text but leaves the panel hidden.
            if (_gameResultInfos.CurrencyMainGain != 0)
            {
                _windowBackGroundGameObject.SetActive(true);
                _isWithPanel = true;
                _earnCurrencyGameObject.SetActive(true);

                gameObject.GetComponent<Animator>().SetTrigger("HasToDisplayPanel");
            }
        }
        
        private void HandleHeaderZone()
        {
            _winHeaderGameObject.SetActive(false);
            _loseHeaderGameObject.SetActive(false);

            var hasWon = _gameResultInfos.Result == GameResult.Win;
            if (hasWon)
            {
                _winHeaderGameObject.SetActive(true);
            }
            else
            {
                _loseHeaderGameObject.SetActive(true);
            }
        }
        
        public void PanelAnimationCompleteHandler()
        {
            // Only ranked games created a widget, so this check keeps _rankWidget from being used
            // when it was never set.
            if (WasRankedGame)
            {
                _rankWidget.LaunchAnimation(_gameResultInfos.AfterGameInfos.Rank, _gameResultInfos.AfterGameInfos.Stars, _gameResultInfos.AfterGameInfos.Position);
            }
        }

        private void SkipScreenButtonHandler()
        {
            // Example: a ranked fight with zero coins never turned the background on during Init,
            // but since _isWithPanel is true it is switched on here for the close animation.
            _windowBackGroundGameObject.SetActive(_isWithPanel);
            gameObject.GetComponent<Animator>().SetTrigger("HasToClose");
            var soundId = HasWon ? GameSound.EndGamePanelVictoryVanished : GameSound.EndGamePanelDefeatVanished;
            SoundManager.Instance.PlaySound(soundId);
        }

        public void OnStartPanelApparition()
        {

            var soundId = HasWon ? GameSound.EndGamePanelVictorySub : GameSound.EndGamePanelDefeatSub;
            SoundManager.Instance.PlaySound(soundId);
        }

        public void OnCloseAnimationEnded()
        {
            // Null check lets the close complete when no listener is attached.
            if (SkipScreenEvent != null)
            {
                SkipScreenEvent();
            }
        }

        private bool HasWon
        {
            // Guards against null so that, before Init, HasWon is false and the defeat sounds are
            // chosen.
            get { return _gameResultInfos != null && _gameResultInfos.Result == GameResult.Win; }
        }
    }
}
