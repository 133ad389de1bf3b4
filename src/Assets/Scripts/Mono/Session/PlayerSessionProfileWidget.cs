/*
 * Fills one player's profile panel in a session: name, rank, class speed, avatar, fury card,
 * status, hit points, armor, card count and guard state. Each setter writes straight into its
 * serialized UI element. None depends on another, so they can be called in any order. The only
 * state kept is the rank widget instance. Awake picks which rank icon is visible from the current
 * game mode.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Session
{
    public class PlayerSessionProfileWidget : MonoBehaviour
    {
        [SerializeField]
        private RankWidget _rankWidgetPrefab;
        [SerializeField]
        private Sprite _confusedSprite;
        [SerializeField]
        private Sprite _poisonedSprite;
        [SerializeField]
        private Sprite _moonsickedSprite;
        [SerializeField]
        private RectTransform _rankWidgetHelper;
        [SerializeField]
        private GameObject _dailyVillainRankIcon;
        [SerializeField]
        private GameObject _arcadeRankIcon;
        [SerializeField]
        private Image _avatar;
        [SerializeField]
        private Image _furyIcon;
        [SerializeField]
        private Image _statusImage;
        [SerializeField]
        private GameObject _guardIcon;
        [SerializeField]
        private TextMeshProUGUI _playerName;
        [SerializeField]
        private TextMeshProUGUI _healthPointsValueText;
        [SerializeField]
        private TextMeshProUGUI _armorValueText;
        [SerializeField]
        private TextMeshProUGUI _moveValueText;
        [SerializeField]
        private TextMeshProUGUI _furyNameLabel;
        [SerializeField]
        private TextMeshProUGUI _furyDescriptionLabel;
        [SerializeField]
        private TextMeshProUGUI _statusNameLabel;
        [SerializeField]
        private TextMeshProUGUI _statusDescriptionLabel;
        [SerializeField]
        private TextMeshProUGUI _guardTitle;
        [SerializeField]
        private TextMeshProUGUI _guardDescriptionLabel;
        [SerializeField]
        private TextMeshProUGUI _cardCounterText;

        private RankWidget _rankWidget;

        #region Unity_functions
        void Awake()
        {
            // Both icons must be assigned. For modes other than DailyQuest and BasicPractice,
            // neither icon's active state is changed here, so it stays as set in the scene.
            if (_dailyVillainRankIcon != null && _arcadeRankIcon != null)
            {
                if(Menu.CurrentGameMode == GameMode.DailyQuest)
                {
                    _dailyVillainRankIcon.SetActive(true);
                    _arcadeRankIcon.SetActive(false);
                }
                else if(Menu.CurrentGameMode == GameMode.BasicPractice)
                {
                    _arcadeRankIcon.SetActive(true);
                    _dailyVillainRankIcon.SetActive(false);
                }
            }
        }
        #endregion


        #region Public_functions
        public void SetPlayerName(string playerName)
        {
            _playerName.text = playerName;
        }

        /// <summary>
        /// InitRankWidget runs on every call, so each call creates a new RankWidget from the prefab
        /// before initializing it with rank and position but no stars.
        /// </summary>
        public void SetPlayerRankAndPosition(int rank, int position)
        {
            InitRankWidget();
            _rankWidget.InitWithoutStars(rank, position);
        }

        public void SetClassInfo(CharacterClassType classType)
        {
            CharacterClass newCharacterClassDef = Globals.CharacterClassesDatabase.GetCharacterClass(classType);
            // Only the class definition's Speed is shown, as the move value.
            _moveValueText.text = newCharacterClassDef.Speed.ToString();
        }

        public void SetAvatar(Sprite sprite)
        {
            _avatar.sprite = sprite;
        }

        /// <summary>
        /// cardIdx drives both the localized name and description lookups; the icon sprite comes
        /// from the caller.
        /// </summary>
        public void SetFuryInfo(Sprite furySprite, int cardIdx)
        {
            _furyIcon.sprite = furySprite;
            _furyNameLabel.text = Strings.GetLocalizedCardName(cardIdx);
            _furyDescriptionLabel.text = Strings.GetLocalizedCardDescription(cardIdx);
        }

        public void SetStatusInfo(CharacterStatus status)
        {
            _statusNameLabel.text = Strings.GetStatusNameLocalizedText(status);
            _statusDescriptionLabel.text = Strings.GetStatusDescriptionLocalizedText(status);
            // The labels are written even for None (whatever text the lookup returns), but the
            // status image is hidden for None.
            _statusImage.gameObject.SetActive(status != CharacterStatus.None);

            // activeSelf reflects the SetActive just above, so a sprite is chosen only for a
            // status other than None.
            if (_statusImage.gameObject.activeSelf)
            {
                _statusImage.sprite = GetStatusSprite(status);
            }
        }

        public void SetHp(int hp)
        {
            _healthPointsValueText.text = hp.ToString();
        }

        public void SetArmor(int armor)
        {
            _armorValueText.text = armor.ToString();
        }

        public void SetCardCount(int cardCount)
        {
            _cardCounterText.text = cardCount.ToString();
        }

        public void SetInGuard(bool inGuard)
        {
            // Out of guard, both texts are emptied and the icon is hidden.
            _guardTitle.text = inGuard ? Strings.Get(StringID.INGAME_NAME_STATUS_GUARD) : string.Empty;
            _guardDescriptionLabel.text = inGuard ? Strings.Get(StringID.TOOLTIP_CARD_GUARD) : string.Empty;
            _guardIcon.SetActive(inGuard);
        }
        #endregion Public_functions


        #region Private_functions
        private void InitRankWidget()
        {
            _rankWidget = Instantiate(_rankWidgetPrefab);
            // Places the new widget's RectTransform under _rankWidgetHelper.
            _rankWidget.GetComponent<RectTransform>().SetParentAsRectOrigin(_rankWidgetHelper);
        }

        /// <summary>
        /// Maps the three statuses that have a sprite; any other value logs an error and yields
        /// null, which then becomes the image's sprite.
        /// </summary>
        private Sprite GetStatusSprite(CharacterStatus status)
        {
            switch(status)
            {
                case CharacterStatus.Confused:
                    return _confusedSprite;
                case CharacterStatus.Poisoned:
                    return _poisonedSprite;
                case CharacterStatus.Moonsicked:
                    return _moonsickedSprite;
                    default:
                        Debug.LogErrorFormat("PlayerSessionProfileWidget - {0} status is not handled", status.ToString());
                break;
            }

            return null;
        }
        #endregion Private_functions
    }
}
