/*
 * Fills a tutorial mission card with the localized title and description and the mission
 * opponent's portrait. It also exposes the fight button's click event for callers to subscribe to.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class TutorialModule : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _title;
        [SerializeField] TextMeshProUGUI _description;
        [SerializeField] Image _opponentAvatar;
        [SerializeField] Button _fightButton;

        public Button.ButtonClickedEvent FightButtonClickedEvent { get { return _fightButton.onClick; } }

        public void Init(int missionIdx)
        {
            _title.text = Strings.GetTutorialTitle(missionIdx);
            _description.text = Strings.GetTutorialDescription(missionIdx);

            // The global:: prefix makes Tutorial resolve from the root namespace rather than from
            // the enclosing ones.
            var opponent = global::Assets.Scripts.Tutorial.GetOpponent(missionIdx);
            _opponentAvatar.sprite = GraphicDataBank.Instance.CharacterAvatarsPortraits.FindAvatarPortrait(opponent);
        }
    }
}
