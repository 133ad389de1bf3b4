/*
 * Lays out card entries in a fixed-column grid inside a container, scrolls them vertically by drag
 * and by a decaying fling, and keeps only cards near the visible band active. Awake measures card
 * size and places four child marker transforms: top, bottom, and a death line one card height
 * beyond each. Grid slots, scroll limits and visibility are all measured in world y against these
 * markers. Callers fill the grid through AddNewEntry, which reuses or creates children, then call
 * ComputeCardsVisibility to hide extra children and compute the scroll limits that Move keeps
 * updated.
 */
using Assets.Scripts.Mono.AssetsLoading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class GraphicCardCustomScrollArea : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        [SerializeField] private bool _useMiniCards;
        [SerializeField] private RectTransform _container;
        /// <summary>
        /// The first card's center rests half a card below _top and the last card's half a card
        /// above _bottom; the death lines bound the band where cards stay active.
        /// </summary>
        private Transform _top;
        private Transform _bottom;
        private Transform _topDeath;
        private Transform _bottomDeath;
        [SerializeField] private float _cardsScale;
        [SerializeField] private int _columnsCount;
        [SerializeField] private float _elementsWidth;
        [SerializeField] private float _elementsHeight;

        /// <summary>
        /// Fling speed is applied by Update once per frame, so _minSpeed and _maxSpeed are in
        /// scroll units per frame while _brakeInertia is lost per second.
        /// </summary>
        [SerializeField] private float _brakeInertia;
        [SerializeField] private float _minSpeed;
        [SerializeField] private float _maxSpeed;

        private ScrollableCardDragHandler _scrollableCardDragHandler;
        private Mask _mask;

        // Scroll
        [SerializeField] private float scrollWheelSensibility;
        [SerializeField] private float _scrollTolerance;

        private bool _canScrollUp;
        private bool _canScrollDown;

        /// <summary>
        /// Allowed range for one Move step, set by CheckScrollConditions: _maxScrollUp is zero or
        /// negative, _maxScrollDown zero or positive.
        /// </summary>
        private float _maxScrollUp;
        private float _maxScrollDown;

        private RectTransform _selfRectTransform;

        private float _finalWidth;
        private float _finalHeight;
        private float _halfFinalHeight;

        /// <summary>
        /// Children at indices 0 up to this count are in use; each such index must exist, since
        /// Move and CheckScrollConditions fetch them without null checks.
        /// </summary>
        private int _loadedEntries;

        private float _verticalInertia;
        private bool _hasInertia;

        private void Awake()
        {
            _scrollableCardDragHandler = GetComponent<ScrollableCardDragHandler>();
            _mask = GetComponent<Mask>();
            // Size must be measured before the markers, because the death lines sit one
            // _finalHeight beyond top and bottom.
            InitSizeValues();
            InitRectTransformValues();
            _verticalInertia = 0;
            _hasInertia = false;
        }

        private void Start()
        {
            // Subscribed in Start because ScrollableCardDragHandler creates CardTouchedEvent in
            // its own Awake.
            _scrollableCardDragHandler.CardTouchedEvent.AddListener(CardTouchedHandler);
        }

        private void OnEnable()
        {
            // Only the card size is re-measured here; the marker positions from Awake stay as they
            // were.
            InitSizeValues();
        }

        /// <summary>
        /// Moves by the current speed, then brakes it linearly and ends the fling once its
        /// magnitude reaches _minSpeed. Example with speed 20, _brakeInertia 60, _minSpeed 2 and
        /// 0.1 s frames: it moves 20, 14, 8, then the speed reaches 2 and stops. Unity skips Update
        /// while disabled, so EnableInteractions(false) also freezes a fling.
        /// </summary>
        private void Update ()
        {
            if (!_hasInertia)
            {
                return;
            }

            Move(_verticalInertia);

            if (_verticalInertia > 0)
            {
                _verticalInertia -= _brakeInertia * Time.deltaTime;
                if (_verticalInertia <= _minSpeed)
                {
                    StopInertia();
                }
            }
            else
            {
                _verticalInertia += _brakeInertia * Time.deltaTime;
                if (_verticalInertia >= -_minSpeed)
                {
                    StopInertia();
                }
            }
        }

        private void InitSizeValues()
        {
            // Example: width 200, _cardsScale 0.5 and lossy x scale 1 give 100. Height also uses
            // the x component of lossyScale.
            _finalWidth = _elementsWidth * _cardsScale * transform.lossyScale.x;
            _finalHeight = _elementsHeight * _cardsScale * transform.lossyScale.x;
            _halfFinalHeight = _finalHeight * 0.5f;
        }

        private void InitRectTransformValues()
        {
            _selfRectTransform = GetComponent<RectTransform>();
            float top = _selfRectTransform.position.y + (1-_selfRectTransform.anchorMax.y) * _selfRectTransform.sizeDelta.y - _scrollTolerance;
            float bottom = _selfRectTransform.position.y - (1-_selfRectTransform.anchorMin.y) * _selfRectTransform.sizeDelta.y + _scrollTolerance;

            float topDeath = top + _finalHeight;
            float bottomDeath = bottom - _finalHeight;

            _top = CreateZoneWitness("TOP", top);
            _topDeath = CreateZoneWitness("TOP_DEATH", topDeath);
            _bottom = CreateZoneWitness("BOTTOM", bottom);
            _bottomDeath = CreateZoneWitness("BOTTOM_DEATH", bottomDeath);
        }

        private Transform CreateZoneWitness(string zoneName, float pos)
        {
            GameObject zone = new GameObject(zoneName);
            
            // The marker is placed in world space at x 0 and then parented; SetParent keeps that
            // world position, and afterwards the marker moves with this object.
            zone.transform.position = new Vector3(0,pos,0);
            zone.transform.SetParent(transform);

            return zone.transform;
        }

        public Card2d AddNewEntry(int entryId)
        {
            // A new card is appended as the last child, so indices match ids only when ids are
            // added in order 0, 1, 2 without gaps.
            Card2d newEntry = GetEntry(entryId);
            if (newEntry == null)
            {
                newEntry = InstantiateCard();
            }

            newEntry.gameObject.SetActive(true);
            
            newEntry.transform.position = GetStartGridPosition(entryId % _columnsCount, entryId / _columnsCount);

            // Set from the id rather than incremented, so adding id 4 after id 9 drops the count
            // to 5.
            _loadedEntries = entryId + 1;

            return newEntry;
        }

        public Card2d GetEntry(int entryId)
        {
            if ((entryId >= 0) && (entryId < _container.childCount))
            {
                return _container.GetChild(entryId).GetComponent<Card2d>();
            }

            return null;
        }

        public void SetEntryDraggable(int entryId, bool draggable)
        {
            // No range check: entryId must be an existing child index.
            Transform entry = _container.GetChild(entryId);
            _scrollableCardDragHandler.SetDraggableCard(entry.gameObject, draggable);
        }

        public void ResetLoadedEntries()
        {
            // The children stay in the container so AddNewEntry can reuse them.
            if (!AreInteractionsEnabled)
            {
                EnableCardsInteractions(true);
            }
            _loadedEntries = 0;
        }

        public void ClearLoadedEntries()
        {
            // The count and the cards' active state are left unchanged.
            for (int i = 0; i < _loadedEntries; ++i)
            {
                Card2d entry = GetEntry(i);
                if (entry != null)
                {
                    entry.Clear();
                }
            }
        }

        private void Move(float val)
        {
            // This also covers zero loaded entries, where CheckScrollConditions sets both flags
            // false.
            if (!_canScrollUp && !_canScrollDown)
            {
                return;
            }

            // Positive values move cards up. Example: with the first card 30 above its rest line,
            // _maxScrollUp is -30, so a drag of -50 is cut to -30 and the card lands on the rest
            // line.
            val = Mathf.Clamp(val, _maxScrollUp, _maxScrollDown);

            bool visibilityChanged = false;
            for (int i = 0; i < _loadedEntries; ++i)
            {
                Card2d child = GetEntry(i);
                child.transform.Translate(0, val, 0);

                bool show = ShouldElementBeVisible(child.transform);

                if (!visibilityChanged)
                {
                    visibilityChanged = (child.gameObject.activeSelf != show);
                }

                child.gameObject.SetActive(show);
            }

            // Re-runs the Mask component's OnEnable through SendMessage, only when at least one
            // card changed active state.
            if (visibilityChanged) _mask.SendMessage("OnEnable");

            CheckScrollConditions();
        }

        private void StopInertia()
        {
            _verticalInertia = 0;
            _hasInertia = false;
        }

        private void CheckScrollConditions()
        {
            if (_loadedEntries <= 0)
            {
                _canScrollUp = _canScrollDown = false;
                return;
            }

            Transform first = GetEntry(0).transform;
            Transform last = GetEntry(_loadedEntries - 1).transform;

            // Negative when the first card is above its rest line, giving how far the grid may
            // move back down.
            _maxScrollUp = _top.position.y - _halfFinalHeight - first.position.y;
            if (_maxScrollUp > 0) _maxScrollUp = 0;

            // Positive when the last card is below its rest line, giving how far the grid may
            // still move up.
            _maxScrollDown = _bottom.position.y + _halfFinalHeight - last.position.y;
            if (_maxScrollDown < 0) _maxScrollDown = 0;

            // Each flag is true exactly when the matching limit above is nonzero.
            _canScrollUp = (first.position.y > _top.position.y - _halfFinalHeight);
            _canScrollDown = (last.position.y < _bottom.position.y + _halfFinalHeight);
        }

        public void ComputeCardsVisibility()
        {
            // Walks every child, so children beyond _loadedEntries left from a longer list are
            // hidden.
            for (int i = 0; i < _container.childCount; ++i)
            {
                GameObject cardObject = _container.GetChild(i).gameObject;

                bool show = false;
                if (i < _loadedEntries)
                {
                    show = ShouldElementBeVisible(cardObject.transform);
                }

                cardObject.SetActive(show);
                // EnableCardsInteractions skips inactive cards, so a card shown while interactions
                // are off gets its raycaster disabled here.
                if (show && !AreInteractionsEnabled)
                {
                    EnableCardInteraction(cardObject, false);
                }

            }
            CheckScrollConditions();
        }

        private Card2d InstantiateCard()
        {
            Card2d prefab = _useMiniCards ? AssetLoadingUtilities.LoadMenuPrefab<Card2d>(EMenuPrefab.MiniCard) : AssetLoadingUtilities.LoadGraphicCard2DPrefab();
            Card2d cardInstance = Instantiate(prefab);

            cardInstance.transform.SetParent(_container);
            cardInstance.transform.localScale = Vector3.one * _cardsScale;

            _scrollableCardDragHandler.InitDraggableCard(cardInstance.gameObject);

            return cardInstance;
        }

        private Vector2 GetStartGridPosition(int column, int line)
        {
            float baseX = _selfRectTransform.position.x - ((_columnsCount - 1) * _finalWidth * 0.5f) + column * _finalWidth;
            float baseY = _top.position.y - _halfFinalHeight - (_finalHeight * line);

            return new Vector2(baseX, baseY);
        }

        private bool ShouldElementBeVisible(Transform element)
        {
            // Inclusive test, so cards up to one card height past the top or bottom marker stay
            // active.
            return (element.position.y >= _bottomDeath.position.y) && (element.position.y <= _topDeath.position.y);
        }

        private void EnableCardsInteractions(bool on)
        {
            for (int i = 0; i < _container.childCount; ++i)
            {
                GameObject cardObject = _container.GetChild(i).gameObject;
                if (cardObject.activeSelf)
                {
                    EnableCardInteraction(cardObject, on);
                }
            }
        }

        private void EnableCardInteraction(GameObject card, bool on)
        {
            GraphicRaycaster raycaster = card.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                raycaster.enabled = on;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            StopInertia();
        }

        public void OnDrag(PointerEventData eventData)
        {
            Move(eventData.delta.y);
            // The last drag delta becomes the fling speed.
            _verticalInertia = eventData.delta.y;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Slow releases start no fling. Example with _maxSpeed 30: a last delta of -45 flings
            // at -30.
            if (Mathf.Abs(_verticalInertia) > _minSpeed)
            {
                _verticalInertia = Mathf.Clamp(_verticalInertia, -_maxSpeed, _maxSpeed);
                _hasInertia = true;
            }
        }

        private void CardTouchedHandler(Card2d card2D)
        {
            StopInertia();
        }

        public void EnableInteractions(bool on)
        {
            EnableCardsInteractions(on);
            enabled = on;
        }

        public bool AreInteractionsEnabled
        {
            get { return enabled; }
        }
    }
}
