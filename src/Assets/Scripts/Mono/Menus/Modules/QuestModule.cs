/*
 * Fills one quest-day card from a zero-based index, using the profile's completed-day count N and
 * whether the current day is done. Initialize loads the quest that the avatar and reward helpers
 * read, and it clears the timer text for SetTimerText to fill later. ActivateFightButtonGlow is
 * toggled separately from initialization.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class QuestModule : MonoBehaviour
    {
        [SerializeField]
        private GameObject _questDisableGameObject;
        [SerializeField]
        private TextMeshProUGUI _dayText;
        [SerializeField]
        private TextMeshProUGUI _rewardValueText;
        [SerializeField]
        private TextMeshProUGUI _rewardIconSpriteText;
        [SerializeField]
        private TextMeshProUGUI _TimerText;
        [SerializeField]
        private GameObject _timeLeftTextGameObject;
        [SerializeField]
        private Image _avatarImage;
        [SerializeField]
        private Button _fightButton;
        [SerializeField]
        private GameObject _questDoneGameObject;
        [SerializeField]
        private GameObject _nextOpponentPanel;
        [SerializeField]
        private GameObject _fightButtonGlow;
        [SerializeField]
        private GameObject _globalGlow;
        
        private Quest _quest;

        public Button FightButton { get { return _fightButton; } }

        /// <summary>
        /// Quests are looked up by index + 1, so card 0 shows quest 1. If there is no QuestManager
        /// or no quest, the card is left untouched.
        /// </summary>
        public void Initialize(int index)
        {
            if (Menu.QuestManager == null)
                return;

            _quest = Menu.QuestManager.GetQuestIndex(index + 1);

            if (_quest == null)
            {
                Debug.LogError("No Quest found with value " + (index + 1));
                return;
            }

            // Example with N = 2 and the current day not done: cards 0 and 1 show as done, card 2
            // is fightable with the timer label and glow, and card 3 gets the disable overlay. If
            // the day is done instead, card 2 gets the overlay and the next-opponent panel.
            _questDisableGameObject.SetActive(!IsAvailableForDisplay(index));
            _fightButton.interactable = IsAvailableForFight(index);
            _questDoneGameObject.SetActive(IsComplete(index));
            _timeLeftTextGameObject.SetActive(IsAvailableForFight(index));

            SetDayText(index);
            SetAvatarImage();
            SetRewardText(index);

            _TimerText.text = string.Empty;
            _nextOpponentPanel.SetActive(IsNextQuest(index));

            _globalGlow.SetActive(IsAvailableForFight(index));
        }

        private void SetAvatarImage()
        {
            _avatarImage.sprite = GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAvatarPortrait(_quest.Param.OpponentClass);
        }

        private void SetRewardText(int index)
        {
            // Only the first reward is shown, so the list is expected to hold at least one entry.
            if (null != _quest.Param && null != _quest.Param.RewardList) {
                var reward = _quest.Param.RewardList[0];
                _rewardValueText.text = reward.Amount.ToString();
                var iconIndex = RewardManager.GetIconIndex(reward.Type);
                // TextMeshPro's sprite tag draws the icon at that index from the text's sprite
                // asset.
                _rewardIconSpriteText.text = "<sprite=" + iconIndex + ">";
            }
        }

        private void SetDayText(int index)
        {
            // Day numbers are one-based: index 0 shows day 1.
            _dayText.text = Strings.GetFormat(StringID.QUEST_MODULE_DAY, index + 1);
        }

        public void SetTimerText(string time)
        {
            _TimerText.text = time;
        }

        public void ActivateFightButtonGlow(bool on)
        {
            _fightButtonGlow.SetActive(on);
        }

        /// <summary>
        /// Past days are always shown; the current day is shown only while it is not yet completed.
        /// </summary>
        private bool IsAvailableForDisplay(int index)
        {
            return index < Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays ||
                (index == Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays && !Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted);
        }

        private bool IsAvailableForFight(int index)
        {
            return (index == Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays &&
                !Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted);
        }

        private bool IsComplete(int index)
        {
            return (index < Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays);
        }

        private bool IsNextQuest(int index)
        {
            // Matches the same card as IsAvailableForFight but with the day already done, so the
            // two are never true together.
            return (index == Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays  && Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted);
        }
    }
}
