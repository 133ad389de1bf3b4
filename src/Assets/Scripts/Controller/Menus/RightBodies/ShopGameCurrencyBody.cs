/*
 * Lists in-app currency packs and starts their purchase. A coroutine polls every three seconds
 * until the store SDK and in-app purchases are initialised and at least one item widget has been
 * built, then clears _refreshCoroutine; Hide stops a running poll, and Show restarts it only while
 * no products have been fetched. PopulateItems turns each enabled product with a nonzero currency
 * amount into a CurrencyItem, preferring the dynamic store's title and adding a promo amount when
 * the store has a parseable bonus. A buy click raises PurchaseStarted and calls the purchase
 * handler, whose result is reported through PurchaseCompleted or PurchaseError.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Mono.Common;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class ShopGameCurrencyBody : RightBody
	{
		[SerializeField]
		private CurrencyItem _currencyItemPrefab;
		[SerializeField]
		private RectTransform _currencyItemHelper;
        [SerializeField]
        private Button _vipPanel;
        [SerializeField]
        private GenericPopup _vipPopupPrefab;

        private List<PrimaryStoreProduct> _products;
		private List<CurrencyItem> _currencyItems;
		private List<DynamicStorePromo> _promos;
		/// <summary>
		/// Non-null only while a RefreshProductsInfo poll is running; Show uses that to avoid
		/// starting a second one.
		/// </summary>
		private Coroutine _refreshCoroutine;
        private GenericPopup _vipPopup;

        public event System.Action PurchaseStarted;
		public event System.Action PurchaseCompleted;
		public event System.Action<string, msdk_TransactionStatus> PurchaseError;

		#region Unity callbacks

		private void Awake()
		{
			_refreshCoroutine = StartCoroutine(RefreshProductsInfo());
		}

		public override void Show()
		{
		    // The VIP panel is only shown to profiles that aren't VIP yet.
		    _vipPanel.gameObject.SetActive(!Menu.ClientProfileSession.Profile.IsVIP);
            _vipPanel.onClick.AddListener(DisplayVipPopup);

            base.Show();
			// This also restarts a poll that Hide stopped before any products arrived.
			if (_products == null && _refreshCoroutine == null)
			{
				_refreshCoroutine = StartCoroutine(RefreshProductsInfo());
			}

			// Fetch any order that was processed but not yet completed.
			InAppPurchasesHandler.Instance.checkPendingPurchase(null);
		}

		public override void Hide()
		{
            // Removes every runtime click listener on the panel, not just the one Show added.
            _vipPanel.onClick.RemoveAllListeners();

            if (_refreshCoroutine != null)
			{
				StopCoroutine(_refreshCoroutine);
				_refreshCoroutine = null;
			}
            base.Hide();
		}

        private void DisplayVipPopup()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            _vipPopup = Instantiate(_vipPopupPrefab);
            _vipPopup.Display(string.Empty, Strings.Get(StringID.SHOP_DESC_HOW_TO_BECOME_VIP), EPopupType.Alert);
        }

        private void RevokeVipPopup()
        {
        }
        #endregion

        #region Network Downloading Methods
        IEnumerator RefreshProductsInfo()
		{
			// A non-null list is what lets PopulateItems look up promos for each product.
			_promos = new List<DynamicStorePromo>();

			while (true)
			{
				if (MsdkHandler.Instance.IsMsdkInitDone)
				{
					if (MSDK.IAPManager_IsInitialised())
					{
						_products = InAppPurchasesHandler.Instance.getPrimaryStoreProducts();
						PopulateItems();
						// A pass that built no items leaves nothing instantiated, so retrying
						// every three seconds doesn't stack widgets.
						if (_currencyItems != null && _currencyItems.Count > 0)
						{
							_refreshCoroutine = null;
							yield break;
						}
					}
					else
					{
						InAppPurchasesHandler.Instance.InitializeInAppPurchases();
					}
				}
				yield return new WaitForSeconds(3);
			}
		}

		#endregion

		private void PopulateItems()
		{
			if (_products == null)
			{
				return;
			}
			_currencyItems = new List<CurrencyItem>();

			var dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;

			for (var i = 0; i < _products.Count; ++i)
			{
				// Main loop for listing the store products.
				var prod = _products[i];

				if (!prod.IsEnabled)
				{
					continue;
				}

				var rawAmount = InAppPurchasesHandler.Instance.getCurrencyAmountFromProduct(prod.ProductId);

				if (rawAmount == 0)
				{
					continue;
				}

				var itemId = prod.ItemId;

				var primaryTrade =
					dynamicStore != null ? dynamicStore.GetPrimaryTrade(itemId.ToString()) : null;

				var title = (primaryTrade != null && primaryTrade.source != null) ? primaryTrade.source.title : prod.LocalizedTitle;
				var quantity = rawAmount.ToString();
				var iconKey = prod.IconKey;
				var priceStr = prod.FormattedPrice;

				var item = Instantiate(_currencyItemPrefab);
				item.GetComponent<RectTransform>().SetParentAsRectOrigin(_currencyItemHelper);
				// prod is declared inside the loop body, so each button's lambda buys its own
				// product.
				item.BuyButonClickedEvent.AddListener(() => buyItem(prod));
				item.SetParams(title, quantity, prod.FreeBonus > 0, Strings.GetFormat(StringID.SHOP_BTN_CARD_PACK_DISCOUNT, prod.FreeBonus.ToString()), priceStr, iconKey);
				
				// Dynamic Store Promotion handling

				if (_promos != null)
				{
					// Check if a promotion is available for this item.

					var dsPromo =
						dynamicStore != null ? dynamicStore.GetPromoForTrade(itemId.ToString()) : null;

					if (dsPromo != null)
					{
						double bonusPercent;
						System.DateTime promoDate;
						// Check that all fields to set the item's promo bonus are available.
						if (double.TryParse(dsPromo.bonus, out bonusPercent) &&
							System.DateTime.TryParse(dsPromo.end_date, out promoDate))
						{

							// Rounds the boosted amount up: 200 with bonus "50" gives 300, and 333
							// with bonus "10" gives about 366.3, shown as 367.
							var promoAmount = System.Math.Ceiling(rawAmount*((0.01*bonusPercent) + 1));

							item.SetPromoParams(true, promoAmount.ToString(), true,
								Strings.GetFormat(StringID.SHOP_BTN_CARD_PACK_DISCOUNT, dsPromo.bonus), promoDate);
						}
					}
				}
				_currencyItems.Add(item);
			}
		}

		private void buyStarterPack()
		{
			var dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;
			if (dynamicStore == null)
			{
				throw new System.Exception("Primary trade command received but no available dynamic store.");
			}

			PrimaryStoreProduct product = null;
			string tradeIdStarterPack = "7423";

			// If several products match the trade id, the last one found is bought; having no
			// dynamic store or no match throws.
			for (var i = 0; i < _products.Count; ++i)
			{
				var primaryTrade = dynamicStore.GetPrimaryTradeByProductId(_products[i].ProductId);
				if (primaryTrade.trade_id == tradeIdStarterPack)
				{
					product = _products[i];
				}
			}

			if (product != null)
			{
				buyItem(product);
			}
			else
			{
				throw new System.Exception("Starter pack trade not found.");
			}
		}

		private void buyItem(PrimaryStoreProduct p)
		{
			try
			{
				if (PurchaseStarted != null)
				{
					PurchaseStarted();
				}
				// Make the purchase call for a single item
				InAppPurchasesHandler.Instance.executePurchase(p.ProductId, 1, buyItemCompleteHandler);
			}
			catch
			{
				// Any exception from the start listeners or from starting the purchase is reported
				// as a failed transaction, so callers hear back through PurchaseError rather than
				// seeing the exception.
				buyItemCompleteHandler(false, "This is not good...", msdk_TransactionStatus.MSDK_TX_STATUS_FAILED);
			}
		}

		private void buyItemCompleteHandler(bool success, string message, msdk_TransactionStatus status)
		{
			if (success)
			{
				if (PurchaseCompleted != null)
				{
					PurchaseCompleted();
				}
			}
			else
			{
				if (PurchaseError != null)
				{
					PurchaseError(message, status);
				}
			}

        }
    }

}
