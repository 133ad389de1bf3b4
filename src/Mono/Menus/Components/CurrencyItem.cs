using System;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.SpriteSheetsHolders.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A product of the gold shop: title, amount, bonus, price, icon, and its promotion if any
    /// </summary>
    public class CurrencyItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;
        [SerializeField]
        private TextMeshProUGUI _quantityText;
        [SerializeField]
        private GameObject _bonusPanel;
        [SerializeField]
        private TextMeshProUGUI _bonusText;
        [SerializeField]
        private TextMeshProUGUI _priceText;
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private Button _buyButton;

        [SerializeField]
        private GameObject _promoPanel;
        [SerializeField]
        private TextMeshProUGUI _promoQuantityText;
        [SerializeField]
        private GameObject _promoBonusPanel;
        [SerializeField]
        private TextMeshProUGUI _promoBonusText;
        [SerializeField]
        private TextMeshProUGUI _promoEndText;

        public Button.ButtonClickedEvent BuyButonClickedEvent
        {
            get { return _buyButton.onClick; }
        }

        public void SetParams(string title, string quantity, bool hasBonus, string bonusText, string price, string iconKey)
        {
            _titleText.text = title;
            _quantityText.text = quantity;
            _bonusPanel.SetActive(hasBonus);
            _bonusText.text = bonusText;
            _priceText.text = price;

            var icons = AssetLoadingUtilities.LoadCurrencyItemIcons();
            if (icons != null && _iconImage != null)
            {
                _iconImage.sprite = icons.Get(iconKey);
            }

            if (_promoPanel != null)
            {
                _promoPanel.SetActive(false);
            }
        }

        public void SetPromoParams(bool hasPromo, string promoQuantity, bool hasPromoBonus, string promoBonusText, DateTime promoEndDate)
        {
            _promoPanel.SetActive(hasPromo);
            _promoQuantityText.text = promoQuantity;
            _promoBonusPanel.SetActive(hasPromoBonus);
            _promoBonusText.text = promoBonusText;
            _promoEndText.text = promoEndDate.ToString("g");
        }
    }
}
