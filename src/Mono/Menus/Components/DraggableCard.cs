using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// Makes a Card2d of a scroll area clickable and draggable: a drag mostly horizontal moves a copy of the card,
    /// any other drag is handed to the scroll area (the sub draggable object)
    /// </summary>
    public class DraggableCard : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Card2d _card2D;
        private GraphicCard2d _draggedGraphicCard;
        private CardMiniIcon _draggedMiniCard;
        private Card2d _activeDraggedCard;
        private GameObject _subDraggableObject;
        private Camera _renderCamera;

        private float _beginDragSensibility;
        private float _beginScrollSensibility;
        private float _showCardDelay;
        private float _clickDelay;
        private bool _draggable = true;

        private bool _isDragging;
        private bool _isScrolling;
        private bool _isPressed;
        private float _pointerDownTime;
        private float _lastClickTime = -1f;
        private Vector2 _draggedCardPosition;

        public Card2dEvent CardTouchedEvent { get; private set; }
        public Card2dEvent CardClickedEvent { get; private set; }
        public Card2dEvent CardDoubleClickedEvent { get; private set; }
        public UnityEvent CardReleasedEvent { get; private set; }
        public UnityEvent CardDragBeganEvent { get; private set; }
        public DraggableCardEvent CardDraggingEvent { get; private set; }
        public DraggableCardEvent CardDroppedEvent { get; private set; }

        public Card2d Card2D
        {
            get { return _card2D; }
        }

        /// <summary>
        /// Screen position of the dragged card
        /// </summary>
        public Vector2 DraggedCardPosition
        {
            get { return _draggedCardPosition; }
        }

        private void Awake()
        {
            // a deck line (MiniCardLabel) holds its card under it
            _card2D = GetComponentInChildren<Card2d>();

            CardTouchedEvent = new Card2dEvent();
            CardClickedEvent = new Card2dEvent();
            CardDoubleClickedEvent = new Card2dEvent();
            CardReleasedEvent = new UnityEvent();
            CardDragBeganEvent = new UnityEvent();
            CardDraggingEvent = new DraggableCardEvent();
            CardDroppedEvent = new DraggableCardEvent();
        }

        private void Update()
        {
            if (_isPressed && !_isDragging && !_isScrolling && _showCardDelay > 0f && Time.time - _pointerDownTime >= _showCardDelay)
            {
                // A long press shows the card as a click does
                _isPressed = false;
                CardClickedEvent.Invoke(_card2D);
            }
        }

        #region Setup

        public void SetDraggedCards(GraphicCard2d draggedGraphicCard, CardMiniIcon draggedMiniCard)
        {
            _draggedGraphicCard = draggedGraphicCard;
            _draggedMiniCard = draggedMiniCard;
        }

        public void SetSubDraggableObject(GameObject subDraggableObject)
        {
            _subDraggableObject = subDraggableObject;
        }

        public void SetRenderCamera(Camera renderCamera)
        {
            _renderCamera = renderCamera;
        }

        public void SetBeginDragSensibility(float sensibility)
        {
            _beginDragSensibility = sensibility;
        }

        public void SetBeginScrollSensibility(float sensibility)
        {
            _beginScrollSensibility = sensibility;
        }

        public void SetShowCardDelay(float delay)
        {
            _showCardDelay = delay;
        }

        public void SetClickDelay(float delay)
        {
            _clickDelay = delay;
        }

        public void SetDraggable(bool draggable)
        {
            _draggable = draggable;
        }

        #endregion

        #region Dragged card

        public void ActivateDraggedMiniCard()
        {
            ActivateDraggedCard(_draggedMiniCard);
        }

        public void ActivateDraggedGraphicCard()
        {
            ActivateDraggedCard(_draggedGraphicCard);
        }

        private void ActivateDraggedCard(Card2d draggedCard)
        {
            if (draggedCard == null || draggedCard == _activeDraggedCard)
            {
                return;
            }

            if (_activeDraggedCard != null)
            {
                _activeDraggedCard.gameObject.SetActive(false);
            }

            _activeDraggedCard = draggedCard;
            _activeDraggedCard.Initialize(_card2D.CardId, _card2D.IsFoil);
            _activeDraggedCard.gameObject.SetActive(true);
            MoveDraggedCard(_draggedCardPosition);
        }

        private void MoveDraggedCard(Vector2 screenPosition)
        {
            _draggedCardPosition = screenPosition;

            if (_activeDraggedCard == null)
            {
                return;
            }

            Vector3 position = new Vector3(screenPosition.x, screenPosition.y, 0f);
            if (_renderCamera != null)
            {
                position = _renderCamera.ScreenToWorldPoint(position);
                position.z = _activeDraggedCard.transform.position.z;
            }
            _activeDraggedCard.transform.position = position;
        }

        private void HideDraggedCard()
        {
            if (_activeDraggedCard != null)
            {
                _activeDraggedCard.gameObject.SetActive(false);
                _activeDraggedCard = null;
            }
        }

        #endregion

        #region Pointer events

        public void OnPointerDown(PointerEventData eventData)
        {
            _isPressed = true;
            _pointerDownTime = Time.time;
            CardTouchedEvent.Invoke(_card2D);

            IPointerDownHandler subHandler = GetSubDraggableHandler<IPointerDownHandler>();
            if (subHandler != null)
            {
                subHandler.OnPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            bool wasPressed = _isPressed;
            _isPressed = false;

            if (wasPressed && !_isDragging && !_isScrolling)
            {
                float now = Time.time;
                if (_lastClickTime >= 0f && now - _lastClickTime <= _clickDelay)
                {
                    _lastClickTime = -1f;
                    CardDoubleClickedEvent.Invoke(_card2D);
                }
                else
                {
                    _lastClickTime = now;
                    CardClickedEvent.Invoke(_card2D);
                }
            }

            CardReleasedEvent.Invoke();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isPressed = false;
            Vector2 delta = eventData.delta;

            if (_draggable && Mathf.Abs(delta.x) >= _beginDragSensibility && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                _isDragging = true;
                _draggedCardPosition = eventData.position;
                if (_card2D.Type == Card2d.FromType.Deck)
                {
                    ActivateDraggedMiniCard();
                }
                else
                {
                    ActivateDraggedGraphicCard();
                }
                CardDragBeganEvent.Invoke();
            }
            else if (Mathf.Abs(delta.y) >= _beginScrollSensibility)
            {
                _isScrolling = true;
                IBeginDragHandler subHandler = GetSubDraggableHandler<IBeginDragHandler>();
                if (subHandler != null)
                {
                    subHandler.OnBeginDrag(eventData);
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isDragging)
            {
                MoveDraggedCard(eventData.position);
                CardDraggingEvent.Invoke(this);
            }
            else if (_isScrolling)
            {
                IDragHandler subHandler = GetSubDraggableHandler<IDragHandler>();
                if (subHandler != null)
                {
                    subHandler.OnDrag(eventData);
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_isDragging)
            {
                MoveDraggedCard(eventData.position);
                _isDragging = false;
                CardDroppedEvent.Invoke(this);
                HideDraggedCard();
            }
            else if (_isScrolling)
            {
                _isScrolling = false;
                IEndDragHandler subHandler = GetSubDraggableHandler<IEndDragHandler>();
                if (subHandler != null)
                {
                    subHandler.OnEndDrag(eventData);
                }
            }
        }

        private T GetSubDraggableHandler<T>() where T : class
        {
            if (_subDraggableObject == null)
            {
                return null;
            }
            return _subDraggableObject.GetComponent<T>();
        }

        #endregion
    }
}
