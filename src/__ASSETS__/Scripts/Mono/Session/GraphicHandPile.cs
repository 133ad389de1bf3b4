/*
 * Lays hand cards out in a fan and zooms a single card on demand. Awake picks the zoom scale once,
 * based on whether the screen is close to 4:3. ZoomCard lifts one card to a fixed zoomed pose, and
 * UnZoomCard restores its layer and scale and re-lays the whole hand through RearrangeHandCards.
 */
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// Hand card pile
    /// </summary>
    public class GraphicHandPile : GraphicPile
    {
        [SerializeField]
        private float _zoomedHandCardScale;
        [SerializeField]
        private float _zoomedHandCardScale43;
        [SerializeField]
        private float _xFactor;
        [SerializeField]
        private float _cardsDecalYCoef;
        [SerializeField]
        private float _cardsDecalY;
        [SerializeField]
        private float _cardsOffsetX;
        [SerializeField]
        private float _cardsRotationDecal;
        [SerializeField]
        private float _cardsRotationOffset;

        private float _selectedZoomedHandCardScale;

        protected override GraphicCard3d.GraphicCardType PileType
        {
            get { return GraphicCard3d.GraphicCardType.Hand; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Chosen once here, so it holds whichever zoom value was set when Awake ran.
            _selectedZoomedHandCardScale = ScreenUtils.Is43OrAlmost ? _zoomedHandCardScale43 : _zoomedHandCardScale;
        }

        public override void AddCard(GraphicCard3d graphicCard)
        {
            base.AddCard(graphicCard);
            // Every newly added hand card starts at UI sorting order 0.
            graphicCard.ChangeUiSortingOrders(0);
        }

        public void ZoomCard(GraphicCard3d graphicCard)
        {
            graphicCard.Zoom();
            graphicCard.transform.localScale = new Vector3(_selectedZoomedHandCardScale, _selectedZoomedHandCardScale, _selectedZoomedHandCardScale);
            // X is kept while Y and Z are fixed, and the world rotation is cleared so the zoomed
            // card stands upright out of the fan.
            graphicCard.transform.localPosition = new Vector3(graphicCard.transform.localPosition.x, 52f, -1f);
            graphicCard.transform.rotation = Quaternion.identity;
            graphicCard.ChangeLayer(10);
        }

        public void UnZoomCards()
        {
            for (int i = 0; i < _graphicCards.Count; i++)
            {
                UnZoomCard(_graphicCards[i]);
            }
        }

        /// <summary>
        /// Reverts what ZoomCard set and then re-lays every card, because the zoom overwrote this
        /// card's fan position and rotation.
        /// </summary>
        public void UnZoomCard(GraphicCard3d graphicCard)
        {
            graphicCard.Unzoom();
            graphicCard.ChangeLayer(8);
            graphicCard.transform.localScale = new Vector3(_cardScale, _cardScale, _cardScale);
            RearrangeHandCards();
        }

        public void RearrangeHandCards()
        {
            for (int i = 0; i < _graphicCards.Count; i++)
            {
                GraphicCard3d card = _graphicCards[i];
                // fixedX runs from -Count/2 to Count/2 - 1. Example with 4 cards,
                // _cardsRotationDecal 5 and offset 0: fixedX -2,-1,0,1 gives rotations -10,-5,0,5,
                // and Y = _cardsDecalY minus _cardsDecalYCoef times 10, 5, 0 and 5. X mirrors
                // fixedX, and Z grows by 2 per index.
                float fixedX = i - _graphicCards.Count * 0.5f;
                float rotationZ = _cardsRotationDecal * fixedX + _cardsRotationOffset;
                float newYPos = -Mathf.Abs(rotationZ) * _cardsDecalYCoef + _cardsDecalY;
                card.transform.localPosition = new Vector3(_xFactor * -fixedX + _cardsOffsetX, newYPos, _graphicCards.IndexOf(card) * 2);
                card.transform.localRotation = Quaternion.Euler(0f, 0f, rotationZ);
            }
        }

        /// <summary>
        /// Scales the fan spacing and the Y drop along with the base pile values.
        /// </summary>
        public override void ApplyScaleFactor(float factor)
        {
            base.ApplyScaleFactor(factor);
            _zoomedHandCardScale *= factor;
            _cardsDecalYCoef *= factor;
            _xFactor *= factor;
        }
    }
}
