/*
 * Shows the rank change after a game. Init turns the panel on, chooses a star message and title
 * sprite from the result, and has a RankWidget animate from the pre-game rank, stars and position
 * to the post-game ones; the widget is made once in Awake under _window. The skip button listener
 * is added in OnEnable and removed in OnDisable. Pressing skip while the widget is animating jumps
 * it to the final values; pressing it after that calls RankUpdateSkipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Assets.Scripts.Mono.Common;      // for RankWidget

namespace Assets.Scripts.Mono.Session
{
    public class RankUpdateModule : MonoBehaviour
    {
        [SerializeField]
        private RankWidget _rankWidgetPrefab;
        [SerializeField]
        private Button _skipScreenButton;
        [SerializeField]
        private Transform _window;
        [SerializeField]
        private Text _infoText;
        [SerializeField]
        private Image _titleBackground;

        [SerializeField]
        private Sprite _winStarsBackground;
        [SerializeField]
        private Sprite _loseStarsBackground;

        private RankWidget _rankWidget;
        private GameResultInfos _gameResultInfos;

        private UnityAction _rankUpdateSkipped;

        /// <summary>
        /// Holds a single delegate, so setting it replaces any earlier listener instead of adding
        /// one.
        /// </summary>
        public UnityAction RankUpdateSkipped 
        { 
            get{ return _rankUpdateSkipped; } 
            set{ _rankUpdateSkipped = value; }
        }


        private void Awake()
        {
            InitRankWidget();
        }

        private void OnEnable()
        {
            _skipScreenButton.onClick.AddListener(SkipScreenButtonHandler);
        }

        private void OnDisable()
        {
            _skipScreenButton.onClick.RemoveListener(SkipScreenButtonHandler);
        }

        private void InitRankWidget()
        {
            _rankWidget = Instantiate(_rankWidgetPrefab) as RankWidget;
            if (_rankWidget != null)
            {
                _rankWidget.transform.SetParent(_window);
                // The copy takes this module's layer so it renders with the rest of this screen.
                _rankWidget.gameObject.SetLayerRecursively(gameObject.layer);
                _rankWidget.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Relies on the widget made in Awake. The result is stored so the skip button can jump to
        /// its final values.
        /// </summary>
        public void Init(GameResultInfos gameResultInfos)
        {
            gameObject.SetActive(true);

            bool isWinner = (gameResultInfos.Result == GameResult.Win);

            // A win gains a star. A loss below rank 10 keeps all stars; any other loss, for
            // example at rank 12, costs one.
            string info = "You lost 1 star for your defeat";
            if (isWinner)
            {
                info = "You gained 1 star for your victory";
            }
            else if (gameResultInfos.BeforeGameInfos.Rank < 10)
            {
                info = "You can't lose stars at this rank";
            }

            // The title sprite changes only when all three sprite references are assigned.
            if (_titleBackground != null && _winStarsBackground != null && _loseStarsBackground != null)
            {
                _titleBackground.sprite = isWinner ? _winStarsBackground : _loseStarsBackground;
            }

            _infoText.text = info;

            _rankWidget.InitWithStars(gameResultInfos.BeforeGameInfos.Rank, gameResultInfos.BeforeGameInfos.Stars, gameResultInfos.BeforeGameInfos.Position);
            _rankWidget.LaunchAnimation(gameResultInfos.AfterGameInfos.Rank, gameResultInfos.AfterGameInfos.Stars, gameResultInfos.AfterGameInfos.Position);
            
            _gameResultInfos = gameResultInfos;
        }

        private void SkipScreenButtonHandler()
        {
            // The first press during the animation skips to the end state. The next press, once
            // the animation is no longer running, leaves the screen.
            if (!_rankWidget.AnimationRunning)
            {
                if (_rankUpdateSkipped != null)
                {
                    _rankUpdateSkipped();
                }
            }
            else
            {
                // The final rank and stars come from the stored result, but the position comes
                // from Menu.ClientProfileSession.
                _rankWidget.InitWithStars(_gameResultInfos.AfterGameInfos.Rank, _gameResultInfos.AfterGameInfos.Stars, Menu.ClientProfileSession.Position);
            }
        }
    }
}
