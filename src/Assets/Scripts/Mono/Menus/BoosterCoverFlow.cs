using System.Collections;
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus
{
    /// <summary>
    /// The cover flow of the cards taken out of an opened card pack
    /// </summary>
    public class BoosterCoverFlow : CardCoverFlow
    {
        [SerializeField]
        private Vector3 _animateOutOffset = new Vector3(0f, -20f, 0f);
        [SerializeField]
        private float _animateOutDuration = 0.5f;

        protected override GraphicCard3d.GraphicCardType PileType
        {
            get { return GraphicCard3d.GraphicCardType.CardPack; }
        }

        /// <summary>
        /// Lays the cards out, face down, the first one zoomed
        /// </summary>
        public void DisplayInitialState()
        {
            foreach (GraphicCard3d card in _graphicCards)
            {
                card.gameObject.SetActive(true);
            }

            if (_graphicCards.Count > 0)
            {
                ActivateCoverflow(_graphicCards[0]);
                ArrangeCards();
                ReinitCardsPositionAndScale(0);
            }
        }

        /// <summary>
        /// Moves the cards out of the screen, then closes the cover flow
        /// </summary>
        public void Animateout()
        {
            SetCoverFlowInteractable(false);
            foreach (GraphicCard3d card in _graphicCards)
            {
                iTween.MoveBy(card.gameObject, _animateOutOffset, _animateOutDuration);
            }
            StartCoroutine(CloseAfterAnimation());
        }

        private IEnumerator CloseAfterAnimation()
        {
            yield return new WaitForSeconds(_animateOutDuration);

            foreach (GraphicCard3d card in _graphicCards)
            {
                card.gameObject.SetActive(false);
            }
            SetCoverFlowInteractable(true);
            ForceClose();
        }
    }
}
