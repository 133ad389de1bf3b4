using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A deck button of the deck selectors, marked when the deck is not valid
    /// </summary>
    public class DeckSelectorButton : BasicMenuButton
    {
        [SerializeField]
        private GameObject _invalidIndicator;

        public void ActivateInvalidIndicator(bool on)
        {
            if (_invalidIndicator != null)
            {
                _invalidIndicator.SetActive(on);
            }
        }
    }
}
