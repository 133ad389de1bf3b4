/*
 * Places mulligan cards in a row stepping from _startPosX by _cardDecal. RearrangeCards disables
 * cover-flow interaction, tweens the pile back to its local origin, and tweens each card to its
 * slot and to the base card scale, all over one second. When the pile tween finishes, iTween sends
 * CardRearranged to this object with the graphic event, which marks the event done.
 */
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// Mulligan card pile
    /// </summary>
    public class GraphicMulliganPile : CardCoverFlow
    {
        [SerializeField]
        private float _startPosX;
        [SerializeField]
        private float _cardDecal;
        [SerializeField]
        private float _cardPosY;

        protected override GraphicCard3d.GraphicCardType PileType
        {
            get { return GraphicCard3d.GraphicCardType.Mulligan; }
        }

        public override void AddCard(GraphicCard3d graphicCard)
        {
            base.AddCard(graphicCard);
            // Uses the slot for index Count - 1 as read after base.AddCard returns.
            graphicCard.transform.localPosition = ComputeCardPosition(_graphicCards.Count - 1);
        }

        public void RearrangeCards(GraphicEvent graphicEvent)
        {
            SetCoverFlowInteractable(false);
            LaunchMulliganMoveTween(graphicEvent);

            for (int i = 0; i < _graphicCards.Count; i++)
            {
                LaunchCardTweens(_graphicCards[i].gameObject, i);
            }
        }

        private void LaunchMulliganMoveTween(GraphicEvent graphicEvent)
        {
            // iTween calls the "oncomplete" method by name through a message to the target, so
            // CardRearranged must keep that exact name and accept a GraphicEvent; only this pile
            // tween completes the event.
            var hashtable = iTween.Hash("position", Vector3.zero,
               "time", 1f,
               "islocal", true,
               "oncomplete", "CardRearranged",
               "oncompletetarget", gameObject,
               "oncompleteparams", graphicEvent);

            iTween.MoveTo(gameObject, hashtable);
        }

        private void LaunchCardTweens(GameObject card, int idx)
        {
            LaunchCardMoveByTween(card, idx);
            LaunchCardScaleByTween(card);
        }

        private void LaunchCardMoveByTween(GameObject card, int idx)
        {
            var hashtable = iTween.Hash("position", ComputeCardPosition(idx), "time", 1f, "islocal", true);
            iTween.MoveTo(card, hashtable);
        }

        private void LaunchCardScaleByTween(GameObject card)
        {
            iTween.ScaleTo(card, new Vector3(_cardScale, _cardScale, _cardScale), 1f);
        }

        private Vector3 ComputeCardPosition(int idx)
        {
            // Example: with _startPosX 300 and _cardDecal 150, cards 0, 1 and 2 go to X 300, 150
            // and 0; Y is the same for all.
            return new Vector3(_startPosX - idx * _cardDecal, _cardPosY, 0f);
        }

        private void CardRearranged(GraphicEvent graphicEvent)
        {
            graphicEvent.OnEventDone();
        }

        /// <summary>
        /// Scales the horizontal layout only; _cardPosY is left unchanged.
        /// </summary>
        public override void ApplyScaleFactor(float factor)
        {
            base.ApplyScaleFactor(factor);
            _cardDecal *= factor;
            _startPosX *= factor;
        }
    }
}
