using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A fury button of the fury picker, showing the character of the fury
    /// </summary>
    public class FuryButton : BasicMenuButton
    {
        [SerializeField]
        private Image _characterImage;

        public void SetCharacterSprite(Sprite sprite)
        {
            if (_characterImage != null)
            {
                _characterImage.sprite = sprite;
            }
        }
    }
}
