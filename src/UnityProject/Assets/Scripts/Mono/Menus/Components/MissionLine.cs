/*
 * Fills one mission row with caller-supplied texts, a progress ratio and optional collect button
 * and new icon, both hidden until requested.
 */
using Assets.Scripts.Missions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class MissionLine : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _completionText;
        [SerializeField] private TextMeshProUGUI _descriptionText;

        [SerializeField] private TextMeshProUGUI _rewardText;
        [SerializeField] private TextMeshProUGUI _rewardIconText;

        [SerializeField] private Button _collectButton;
        [SerializeField] private ProgressBar _progressBar;
        [SerializeField] private GameObject _newIcon;

        private void Awake()
        {
            // Both start hidden; DisplayCollectButton and DisplayNewIcon reveal them.
            _collectButton.gameObject.SetActive(false);
            _newIcon.SetActive(false);
        }

        public Button CollectButton
        {
            get { return _collectButton; }
        }

        public Button.ButtonClickedEvent CollectButonClickedEvent
        {
            get { return _collectButton.onClick; }
        }

        public void SetStrings(string title, string completionText, string description, string rewardAmount, string rewardIcon)
        {
            _titleText.text = title;
            _completionText.text = completionText;
            _descriptionText.text = description;
            _rewardText.text = rewardAmount;
            _rewardIconText.text = rewardIcon;
        }

        public string ComputeIconText(RewardParameters rewardParam)
        {
            int spriteId = RewardManager.GetIconIndex(rewardParam.Type);
            // Builds a TextMeshPro inline sprite tag from the reward type's icon index, for
            // example index 4 gives <sprite=4>; the result can be passed as SetStrings'
            // rewardIcon.
            return "<sprite=" + spriteId + ">";
        }

        public void DisplayCollectButton()
        {
            _collectButton.gameObject.SetActive(true);
        }

        public void SetProgression(Mission mission)
        {
            // The float cast keeps the division fractional: 3 of 4 gives 0.75, not 0. A goal of
            // zero gives an infinite or NaN ratio, which is passed on unchanged.
            float percentProgression = (float)mission.CompletionCounter/mission.MissionParameters.GoalValue;
            _progressBar.SetPercent(percentProgression);
        }

        public void DisplayNewIcon(bool on)
        {
            _newIcon.SetActive(on);
        }
    }
}
