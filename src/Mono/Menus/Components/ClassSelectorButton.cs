using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Modules;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A class button of the class selectors: the class, its owned cards count and its level
    /// </summary>
    public class ClassSelectorButton : BasicMenuButton
    {
        [SerializeField]
        private CharacterClassType _classType;
        [SerializeField]
        private TextMeshProUGUI _cardsCountText;
        [SerializeField]
        private LevelWidgetExtended _xpViewer;

        public CharacterClassType ClassType
        {
            get { return _classType; }
        }

        public override void Unselect()
        {
            base.Unselect();
            DeckSelectorModule deckSelector = GetComponent<DeckSelectorModule>();
            if (deckSelector != null)
            {
                deckSelector.UnSelectButton();
                deckSelector.DestroyAllButtons();
            }
        }

        public void UpdateCardsCountText()
        {
            if (_cardsCountText != null)
            {
                _cardsCountText.text = Menu.ClientProfileSession.GetClassOwnedCardsCount(_classType).ToString();
            }
        }

        public void DisplayXpViewer(bool on)
        {
            if (_xpViewer == null)
            {
                return;
            }

            _xpViewer.gameObject.SetActive(on);
            if (on && _classType != CharacterClassType.None)
            {
                _xpViewer.UpdateLevelWidget(_classType);
            }
        }
    }
}
