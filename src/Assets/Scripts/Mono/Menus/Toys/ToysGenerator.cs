using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Toys
{
    /// <summary>
    /// The container of the animated toys that cross in front of the menus, when enabled
    /// </summary>
    public class ToysGenerator : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _frontContainer;

        public void SetupContainerFrontSiblingIndex()
        {
            if (_frontContainer != null)
            {
                _frontContainer.SetAsLastSibling();
            }
        }

        public void SetEnableFrontAnimations(bool on)
        {
            if (_frontContainer != null)
            {
                _frontContainer.gameObject.SetActive(on);
            }
        }
    }
}
