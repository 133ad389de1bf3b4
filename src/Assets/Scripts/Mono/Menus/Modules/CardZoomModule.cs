/*
 * Shows one card enlarged, with either its tooltip list or a crafting panel beside it, and lets
 * the player create or destroy copies through a Crafter supplied from outside. Awake builds the
 * card, tooltip box and feedback panel once. Display then loads a card, places it and wires the
 * craft and tips button listeners, which Hide removes again. SetCrafter has to run before Display,
 * because SetCard reads validities, costs and rewards from _crafter. CreateCard and DestroyCard
 * park the caller's callback, refresh the counters and currency when the request succeeds, then
 * invoke the callback and clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Crafting;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class CardZoomModule : MonoBehaviour
    {
        /// <summary>
        /// Enabled and disabled sprites are swapped onto the create and destroy buttons to reflect
        /// the crafting validity; they only change the image.
        /// </summary>
        [SerializeField] private ToolTipsBox _toolTipsBoxPrefab;
        [SerializeField] private FeedbackPanel _feedbackPanelPrefab;
        [SerializeField] private Sprite _buttonEnabledSprite;
        [SerializeField] private Sprite _buttonDisabledSprite;

        /// <summary>
        /// The card is parented to the left helper when tips or the craft area sit beside it, and
        /// to the center helper when nothing does.
        /// </summary>
        [SerializeField] private Transform _cardLeftHelper;
        [SerializeField] private Transform _cardCenterHelper;
        [SerializeField] private RectTransform _tooltipsBoxHelper;
        [SerializeField] private RectTransform _feedbackPanelHelper;

        [SerializeField] private Button _overlay;
        [SerializeField] private Button _craftButton;
        [SerializeField] private Button _tipsButton;
        [SerializeField] private Button _destroyCardButton;
        [SerializeField] private Button _createCardButton;
        [SerializeField] private Button _swapButton;
        [SerializeField] private Button _shareOnFacebookButton;
        [SerializeField] private GameObject _craftArea;
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _totalCraftCurrencyText;
        [SerializeField] private TextMeshProUGUI _destructionRewardText;
        [SerializeField] private TextMeshProUGUI _creationCostText;
        [SerializeField] private TextMeshProUGUI _cardsInCollectionCounter;
        [SerializeField] private BasicMenuButtonGroup _modeSelector;

        [SerializeField] private GameObject _foilCardIcon;
        [SerializeField] private GameObject _regularCardIcon;

        /// <summary>
        /// This is an instance of the loaded prefab, or null if loading failed; some public
        /// accessors test for null before using it.
        /// </summary>
        GraphicCard2d _graphicCard;
        ToolTipsBox _toolTipsBox;
        FeedbackPanel _feedbackPanel;
        Crafter _crafter;
        Canvas _canvas;
        /// <summary>
        /// Only one pending callback is held, so a second CreateCard or DestroyCard issued before
        /// the first answer arrives replaces the first caller's callback.
        /// </summary>
        EventHandler<NodeProfileEventArgs> _craftingCallback;

        void Awake()
        {
            InitGraphicCard();
            InitToolTipsBox();
            InitFeedbackPanel();

            _canvas = GetComponentInChildren<Canvas>();
            if (_canvas != null)
                _canvas.EnableBestCanvasScaler();
        }

        /// <summary>
        /// Interactive components and raycast targets are stripped so the zoomed card never catches
        /// clicks, and its own Canvas is destroyed so it renders inside the module's canvas.
        /// </summary>
        void InitGraphicCard()
        {
            _graphicCard = AssetLoadingUtilities.LoadGraphicCard2DPrefab();
            if (_graphicCard != null)
            {
                _graphicCard = Instantiate(_graphicCard);
                SetCardParent(_cardLeftHelper);
                _graphicCard.gameObject.RemoveInteractiveComponents2D();
                _graphicCard.gameObject.SetRaycastTargetInChildren(false);

                var canvas = _graphicCard.GetComponent<Canvas>();
                if (canvas != null)
                    Destroy(canvas);
            }

        }
        void InitToolTipsBox()
        {
            _toolTipsBox = Instantiate(_toolTipsBoxPrefab);
            _toolTipsBox.GetComponent<RectTransform>().SetParentAsRectOrigin(_tooltipsBoxHelper);
            // The box slots are prepared here, so ShowTips can fill them later without building
            // anything.
            _toolTipsBox.InitializeBoxes(5);
        }

        void InitFeedbackPanel()
        {
            _feedbackPanel = Instantiate(_feedbackPanelPrefab);
            _feedbackPanel.GetComponent<RectTransform>().SetParentAsRectOrigin(_feedbackPanelHelper);
            // The panel starts hidden and is shown only by CoShowCannotCraftMessage.
            _feedbackPanel.Hide();
        }
        //public API ---------

        public void Display(int cardId, bool isFoil)
        {
            // The object is activated first, so the following refreshes run on live components.
            // SetCard loads the card and its counters, and the tips list then decides the card's
            // position. For example, a card with no tips is centred and the tooltip box stays
            // empty.
            gameObject.SetActive(true);

            SetCard(cardId, isFoil);
            UpdateTotalCraftCurrencyText();

            var tips = _graphicCard.ComputeTipsList(true);
            if (tips.Count > 0)
            {
                SetCardAtHelperOrigin();
                _toolTipsBox.ShowTips(tips.ToArray());
            }
            else
            {
                SetCardAtScreenCenter();
            }

            // Every open starts in the tips view, with the craft area hidden and the mode selector
            // on its first button.
            _craftArea.SetActive(false);
            _toolTipsBox.gameObject.SetActive(true);
            _modeSelector.SelectButton(0);

            string characterClassName = Strings.GetCharacterClassLocalizedName(_graphicCard.CardInfo.Class);
            string cardRarityName = Strings.GetCardRarityName(_graphicCard.CardInfo.Rarity);
            _title.text = Strings.GetFormat(StringID.DECKBUILDER_DESC_NB_FOIL, characterClassName, cardRarityName);

            // These listeners are added on each Display and removed only in Hide, so each Display
            // must be paired with a Hide or every click runs the handler once more.
            _craftButton.onClick.AddListener(CraftButtonPressedHandler);
            _tipsButton.onClick.AddListener(TipsButtonPressedHandler);
        }

        public void Hide()
        {
            _graphicCard.Clear();
            _toolTipsBox.HideTips();
            HideCannotCraftMessage();

            gameObject.SetActive(false);

            _craftButton.onClick.RemoveListener(CraftButtonPressedHandler);
            _tipsButton.onClick.RemoveListener(TipsButtonPressedHandler);

            MsdkHandler.Instance.PopAndroidBackKeyListner();
        }

        /// <summary>
        /// With no card, this reports UnownedCard, so a caller sees destruction as not allowed.
        /// </summary>
        public ECraftValidity GetCardDestructionValidity()
        {
            if (_graphicCard != null)
            {
                return _crafter.GetCardDestructionValidity(_graphicCard.CardInfo, _graphicCard.IsFoil);
            }
            else
            {
                return ECraftValidity.UnownedCard;
            }
        }

        /// <summary>
        /// With no card, this reports AlreadyOwnTwoCopies, so creation is likewise refused.
        /// </summary>
        public ECraftValidity GetCardCreationValidity()
        {
            if (_graphicCard != null)
            {
                return _crafter.GetCardCreationValidity(_graphicCard.CardInfo, _graphicCard.IsFoil);
            }
            else
            {
                return    ECraftValidity.AlreadyOwnTwoCopies;
            }          
        }

        public void ShowCannotCraftMessage(ECraftValidity validity)
        {
            // The coroutine is started by its string name so that StopCoroutine with the same name
            // in HideCannotCraftMessage can cancel it early.
            StartCoroutine("CoShowCannotCraftMessage", Strings.GetLocalizedCraftMessage(validity));
        }

        /// <summary>
        /// The result arrives in CardCreatedHandler, which updates this view before forwarding to
        /// the callback.
        /// </summary>
        public void CreateCard(EventHandler<NodeProfileEventArgs> callback)
        {
            _craftingCallback = callback;
            _crafter.CreateCard(_graphicCard.CardInfo, _graphicCard.IsFoil, CardCreatedHandler);
        }

        public void DestroyCard(EventHandler<NodeProfileEventArgs> callback)
        {
            _craftingCallback = callback;
            _crafter.DestroyCard(_graphicCard.CardInfo, _graphicCard.IsFoil, CardDestroyedHandler);
        }

        void HideCannotCraftMessage()
        {
            StopCoroutine("CoShowCannotCraftMessage");
            _feedbackPanel.Hide();
        }

        /// <summary>
        /// Reloads the same card id with the other rarity. For example, a regular copy becomes
        /// foil, which refreshes the counter, costs and swap icon. The card's position and tips are
        /// left as they are.
        /// </summary>
        public void SwapCardRarity()
        {
            if (_graphicCard != null)
                SetCard(_graphicCard.CardId, !_graphicCard.IsFoil);
            else
                Debug.LogError("CardZoomModule - Attempt to swap card alternate rarity, but no card was zoomed!");
        }

        void SetCard(int cardId, bool isFoil)
        {
            _graphicCard.Initialize(cardId, isFoil);
            UpdateCardsCounter();
            UpdateCraftValidities();
            UpdateSwapButtonIcon();
        }

        void UpdateCardsCounter()
        {
            // The count is per rarity. A player holding two regular copies and no foil sees 2 on
            // the regular view and 0 after a swap.
            int count = Menu.ClientProfileSession.CardsCollection.GetCardQuantity(_graphicCard.CardId, _graphicCard.IsFoil ? CardAlternateRarity.Foil : CardAlternateRarity.Regular);
            _cardsInCollectionCounter.text = Strings.GetFormat(StringID.DECKBUILDER_ZOOM_DESC_NUMBER_IN_COLLECTION, count.ToString());
        }

        void UpdateCraftValidities()
        {
            ShowCreationValueFor(_graphicCard.CardInfo, _graphicCard.IsFoil);
            ShowDestructionValueFor(_graphicCard.CardInfo, _graphicCard.IsFoil);
        }


        /// <summary>
        /// A NewbieCard result hides the cost label. Every other result other than Valid keeps the
        /// cost visible but shows the disabled sprite.
        /// </summary>
        void ShowCreationValueFor(CardHolder cardInfo, bool isFoil)
        {
            var validity = _crafter.GetCardCreationValidity(cardInfo, isFoil);
            var isValid = validity == ECraftValidity.Valid;
            var isVisible = validity != ECraftValidity.NewbieCard;

            _creationCostText.gameObject.SetActive(isVisible);
            // The minus prefix marks currency spent; the destruction reward below gets a plus.
            _creationCostText.text = "-" + _crafter.GetCraftCreationCost(cardInfo, isFoil);
            ShowButtonAsEnabled(_createCardButton, isValid);
        }

        void ShowDestructionValueFor(CardHolder cardInfo, bool isFoil)
        {
            var validity = _crafter.GetCardDestructionValidity(cardInfo, isFoil);
            var isValid = validity == ECraftValidity.Valid;
            var isVisible = validity != ECraftValidity.NewbieCard;

            _destructionRewardText.gameObject.SetActive(isVisible);
            _destructionRewardText.text = "+" + _crafter.GetCraftDestructionReward(cardInfo, isFoil);
            ShowButtonAsEnabled(_destroyCardButton, isValid);
        }
        void UpdateTotalCraftCurrencyText()
        {
            _totalCraftCurrencyText.text = Menu.ClientProfileSession.Profile.CraftCurrency.ToString();
        }

        /// <summary>
        /// The button's interactable flag is untouched, so clicks still raise the button events.
        /// GetCardCreationValidity and GetCardDestructionValidity give the real answer.
        /// </summary>
        void ShowButtonAsEnabled(Button btn, bool on)
        {
            var sprite = on ? _buttonEnabledSprite : _buttonDisabledSprite;
            btn.image.sprite = sprite;
        }

        void UpdateSwapButtonIcon()
        {
            // The icon shows the rarity the swap would switch to: a foil card shows the regular
            // icon, and a regular card shows the foil icon.
            _foilCardIcon.SetActive(!_graphicCard.IsFoil);
            _regularCardIcon.SetActive(_graphicCard.IsFoil);
        }

        void CardCreatedHandler(object sender, NodeProfileEventArgs args)
        {
            // Only a successful answer changes the collection and currency, so the counter, total
            // and validities are refreshed only then; a failure is just logged.
            if (args.success)
            {
                UpdateCardsCounter();
                UpdateTotalCraftCurrencyText();
                UpdateCraftValidities();
            }
            else
            {
                Debug.LogErrorFormat("Card creation failed with error code {0} and message: {1}", args.errorCode.ToString(), args.errorMessage);
            }

            // The callback runs on both success and failure and is then cleared, so any later
            // answer does not invoke it a second time.
            if (_craftingCallback != null)
            {
                _craftingCallback(sender, args);
                _craftingCallback = null;
            }
        }

        void CardDestroyedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                UpdateCardsCounter();
                UpdateTotalCraftCurrencyText();
                UpdateCraftValidities();
            }
            else
            {
                Debug.LogErrorFormat("Card destruction failed with error code {0} and message: {1}", args.errorCode.ToString(), args.errorMessage);
            }

            if (_craftingCallback != null)
            {
                _craftingCallback(sender, args);
                _craftingCallback = null;
            }
        }

        /// <summary>
        /// The craft view replaces the tooltips and always puts the card on the left, beside the
        /// craft area.
        /// </summary>
        void CraftButtonPressedHandler()
        {
            _craftArea.SetActive(true);
            _toolTipsBox.gameObject.SetActive(false);
            SetCardAtHelperOrigin();
        }

        void TipsButtonPressedHandler()
        {
            _toolTipsBox.gameObject.SetActive(true);
            _craftArea.SetActive(false);

            // The same rule as in Display applies: the card moves left only when the tooltip box
            // actually holds tips.
            if (_toolTipsBox.DisplayedTipsCount > 0)
                SetCardAtHelperOrigin();
            else
                SetCardAtScreenCenter();
        }

        public Button Overlay { get { return _overlay; } }
        public Button CraftButton { get { return _craftButton; } }
        public Button DestroyCardButton { get { return _destroyCardButton; } }

        public Button.ButtonClickedEvent OverlayClickedEvent { get { return _overlay.onClick; } }
        public Button.ButtonClickedEvent DestroyCardButtonClickedEvent { get { return _destroyCardButton.onClick; } }
        public Button.ButtonClickedEvent CreateCardButtonClickedEvent { get { return _createCardButton.onClick; } }
        public Button.ButtonClickedEvent SwapCardRarityButtonClickedEvent { get { return _swapButton.onClick; } }
        public Transform CanvasRoot { get { return _canvas != null ? _canvas.transform : null; } }
        /// <summary>
        /// A value of -1 means no card instance exists.
        /// </summary>
        public int SelectedCardId { get { return _graphicCard != null ? _graphicCard.CardId : -1; } }
        /// <summary>
        /// With no card instance this falls back to Regular.
        /// </summary>
        public CardAlternateRarity SelectedCardAlternateRarity { get { return _graphicCard != null ? (_graphicCard.IsFoil ? CardAlternateRarity.Foil : CardAlternateRarity.Regular) : CardAlternateRarity.Regular; } }
        public bool IsCrafterSet { get { return (_crafter != null); } }
        /// <summary>
        /// This mirrors the activation state that Display sets and Hide clears.
        /// </summary>
        public bool IsOpened { get { return gameObject.activeSelf; } }

        public void SetCrafter(Crafter crafter)
        {
            _crafter = crafter;
        }

        public void HideTips()
        {
            _toolTipsBox.gameObject.SetActive(false);
        }

        /// <summary>
        /// The create, destroy and overlay buttons are not affected here; only these four change.
        /// </summary>
        public void SetButtonsInteractable(bool on)
        {
            _swapButton.interactable = on;
            _craftButton.interactable = on;
            _tipsButton.interactable = on;
            _shareOnFacebookButton.interactable = on;
        }

        public void EnableCraftingButtonOnly()
        {
            // All four buttons are disabled first and then the craft button is re-enabled, so
            // reversing the two steps would leave it disabled.
            SetButtonsInteractable(false);
            _craftButton.interactable = true;
        }

        void SetCardAtHelperOrigin()
        {
            SetCardParent(_cardLeftHelper);
        }

        void SetCardAtScreenCenter()
        {
            SetCardParent(_cardCenterHelper);
        }

        void SetCardParent(Transform parent)
        {
            _graphicCard.transform.SetParentAsOrigin(parent);
        }

        /// <summary>
        /// The message stays for three seconds and then hides, unless HideCannotCraftMessage stops
        /// the coroutine and hides the panel sooner.
        /// </summary>
        IEnumerator CoShowCannotCraftMessage(string msg)
        {
            _feedbackPanel.Display(msg, false);
            yield return new WaitForSeconds(3.0f);
            _feedbackPanel.Hide();
        }
    }
}
