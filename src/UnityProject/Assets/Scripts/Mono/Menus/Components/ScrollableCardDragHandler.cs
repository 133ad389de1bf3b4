/*
 * Adds a DraggableCard to each registered card and re-raises its touch, click, drag and drop
 * events through one set of events on this object. InitDraggedCards builds two hidden preview
 * cards, a zoomed full card and a mini card; these, the render camera and the serialized settings
 * are passed to each card as values in InitDraggableCard. Cards registered before SetRenderCamera
 * or InitDraggedCards therefore keep the earlier, possibly null, values. The events are created in
 * Awake, so listeners must subscribe afterwards.
 */
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Mono.AssetsLoading;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class ScrollableCardDragHandler : MonoBehaviour
    {
        /// <summary>
        /// Scale of the full-size preview; the mini preview keeps scale 1.
        /// </summary>
        private const float ZoomedCardScale = 0.6f;

        [SerializeField] private GameObject _subDraggableObject;
        [SerializeField] private float _beginDragSensibility;
        [SerializeField] private float _beginScrollSensibility;
        [SerializeField] private float _showCardDelay;
        [SerializeField] private float _clickDelay;

        private GraphicCard2d _draggedCard;
        private CardMiniIcon _draggedMiniCard;
        private Transform _draggedCardParent;
        private Camera _renderCamera;
        private bool _clickOnCardsEnable;
        
        private void Awake()
        {
            // Clicks and double-clicks are forwarded until EnableClickOnCards(false).
            _clickOnCardsEnable = true;
            CardTouchedEvent = new Card2dEvent();
            CardClickedEvent = new Card2dEvent();
            CardDoubleClickedEvent = new Card2dEvent();
            CardReleasedEvent = new UnityEvent();
            CardDragBeganEvent = new UnityEvent();
            CardDroppedEvent = new DraggableCardEvent();
            CardDraggingEvent = new DraggableCardEvent();
        }

        public Card2dEvent CardTouchedEvent { get; private set; }
        public Card2dEvent CardClickedEvent { get; private set; }
        public Card2dEvent CardDoubleClickedEvent { get; private set; }
        public UnityEvent CardReleasedEvent { get; private set; }
        public UnityEvent CardDragBeganEvent { get; private set; }
        public DraggableCardEvent CardDroppedEvent { get; private set; }
        public DraggableCardEvent CardDraggingEvent { get; private set; }

        public void InitDraggableCard(GameObject card)
        {
            DraggableCard draggableCard = card.GetComponent<DraggableCard>();
            // Only cards without a DraggableCard are configured, so registering a reused card
            // again adds no duplicate listeners; a card that already carries one is not wired to
            // this object here.
            if (draggableCard == null)
            {
                draggableCard = card.gameObject.AddComponent<DraggableCard>();
                draggableCard.SetDraggedCards(_draggedCard, _draggedMiniCard);
                draggableCard.SetSubDraggableObject(_subDraggableObject);
                draggableCard.SetRenderCamera(_renderCamera);
                draggableCard.SetBeginDragSensibility(_beginDragSensibility);
                draggableCard.SetBeginScrollSensibility(_beginScrollSensibility);
                draggableCard.SetShowCardDelay(_showCardDelay);
                draggableCard.SetClickDelay(_clickDelay);

                // Each card event goes to a private handler that re-raises it on this object's
                // matching event, so users subscribe once here instead of per card.
                draggableCard.CardTouchedEvent.AddListener(CardTouchedHandler);
                draggableCard.CardClickedEvent.AddListener(CardClickedHandler);
                draggableCard.CardDoubleClickedEvent.AddListener(CardDoubleClickedHandler);
                draggableCard.CardReleasedEvent.AddListener(CardReleasedHandler);
                draggableCard.CardDragBeganEvent.AddListener(CardDragBeganHandler);
                draggableCard.CardDraggingEvent.AddListener(CardDraggingHandler);
                draggableCard.CardDroppedEvent.AddListener(CardDroppedHandler);
            }
        }

        public void SetDraggableCard(GameObject card, bool draggable)
        {
            DraggableCard draggableCard = card.GetComponent<DraggableCard>();
            // Cards lacking the component are ignored.
            if (draggableCard != null)
            {
                draggableCard.SetDraggable(draggable);
            }
        }

        public void InitDraggedCards(Transform parent)
        {
            _draggedCardParent = parent;

            _draggedCard = InstantiateCard(AssetLoadingUtilities.LoadGraphicCard2DPrefab(), Vector3.one * ZoomedCardScale);
            _draggedMiniCard = InstantiateCard(AssetLoadingUtilities.LoadMenuPrefab<CardMiniIcon>(EMenuPrefab.MiniCard), Vector3.one);
            // Only the full-size preview is highlighted.
            _draggedCard.Highlight();
        }

        public void ClearDraggedCards()
        {
            // Requires InitDraggedCards to have run; the previews are cleared, not destroyed.
            _draggedCard.Clear();
            _draggedMiniCard.Clear();
        }

        private T InstantiateCard<T>(T prefab, Vector3 scale) where T: Card2d
        {
            T cardInstance = Instantiate(prefab);
            cardInstance.transform.SetParent(_draggedCardParent);
            cardInstance.transform.localScale = scale;
            // Deactivated right after creation, so previews stay hidden until something activates
            // them.
            cardInstance.gameObject.SetActive(false);

            return cardInstance;
        }

        private void CardTouchedHandler(Card2d card2D)
        {
            CardTouchedEvent.Invoke(card2D);
        }

        private void CardClickedHandler(Card2d card2D)
        {
            // Only clicks and double-clicks are gated; touch, release, drag and drop events are
            // always forwarded.
            if (_clickOnCardsEnable)
            {
                CardClickedEvent.Invoke(card2D);
            }
        }

        private void CardDoubleClickedHandler(Card2d card2D)
        {
            if (_clickOnCardsEnable)
            {
                CardDoubleClickedEvent.Invoke(card2D);
            }
        }

        private void CardReleasedHandler()
        {
            CardReleasedEvent.Invoke();
        }

        private void CardDragBeganHandler()
        {
            CardDragBeganEvent.Invoke();
        }

        private void CardDraggingHandler(DraggableCard draggableCard)
        {
            CardDraggingEvent.Invoke(draggableCard);
        }

        private void CardDroppedHandler(DraggableCard draggableCard)
        {
            CardDroppedEvent.Invoke(draggableCard);
        }

        public void SetRenderCamera(Camera cam)
        {
            _renderCamera = cam;
        }

        public void EnableClickOnCards(bool on)
        {
            _clickOnCardsEnable = on;
        }
    }
}
