using Assets.Scripts.Mono.AssetsLoading;
using UnityEngine;
using UnityEngine.UI;
using DH = Assets.Scripts.DataHolders;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// The small picture of a card shown in the deck lists
    /// </summary>
    public class CardMiniIcon : Card2d
    {
        [SerializeField]
        private Image _miniImage;
        [SerializeField]
        private GameObject _foilFeedback;

        protected override void Initialize(DH.CardHolder cardInfo, bool isFoil)
        {
            base.Initialize(cardInfo, isFoil);

            if (_miniImage != null && cardInfo != null)
            {
                _miniImage.sprite = cardInfo.IsTrap ? AssetLoadingUtilities.LoadCardMiniTrapSprite() : AssetLoadingUtilities.LoadCardMiniSprite(cardInfo.DatabaseId, cardInfo.Class);
            }

            if (_foilFeedback != null)
            {
                _foilFeedback.SetActive(isFoil);
            }
        }

        public override void Clear()
        {
            base.Clear();
            if (_miniImage != null)
            {
                _miniImage.sprite = null;
            }
        }
    }
}
