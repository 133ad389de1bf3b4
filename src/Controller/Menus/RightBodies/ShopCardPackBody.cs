/*
 * Lets the player choose how many card packs to buy, from 1 up to _packCountLimit, with minus and
 * plus buttons, and shows the total price and a row of pack images. Every count change goes
 * through SetPackCount, which updates the buttons, label and price. When the number of visible
 * pack images changes, it also plays an add or remove sound and refreshes the images. Show resets
 * the count to 1 and attaches the button handlers, which Hide detaches; the buy button itself is
 * exposed for outside code to handle.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class ShopCardPackBody : RightBody
	{
		/// <summary>
		/// From this many packs on, the add and remove sounds switch to the chest variants.
		/// </summary>
		private const int ChestPackThreshold = 25;

		[SerializeField]
		private Button _buyButton;
		[SerializeField]
		private Button _minusButton;
		[SerializeField]
		private Button _plusButton;
		[SerializeField]
		private TextMeshProUGUI _cardPacksCounter;
		[SerializeField]
		private TextMeshProUGUI _currentPriceText;
		[SerializeField]
		private GameObject _buyButtonGlow;
		[SerializeField]
		private GameObject[] _cardPacks;
		//Max possible pack number
		[SerializeField]
		private int _packCountLimit =100;


		private string _cardPacksCounterLabel;
		private int _currentPackCount;
		/// <summary>
		/// A price of -1 makes TotalPrice return -1 as well; until SetCardPackPrice is called it
		/// stays 0.
		/// </summary>
		private int _cardPackPrice;
		private bool _enablePlusButton;

		public int CurrentPackCount
		{
			get { return _currentPackCount; }
		}

		public int TotalPrice
		{
		    get
		    {
		        if (_cardPackPrice == -1)
		        {
		            return -1;
		        }
		        // For example, 3 packs at 150 each give 450.
		        return _currentPackCount * _cardPackPrice;
		    }
		}

		public Button BuyButton
		{
			get { return _buyButton; }
		}

		public Button.ButtonClickedEvent BuyButtonClicked
		{
			get { return _buyButton.onClick; }
		}

		public void SetCardPackPrice(int price)
		{
			_cardPackPrice = price;
			RefreshCardPacksPrice();
		}

		public void ActivateBuyButtonGlow(bool on)
		{
			_buyButtonGlow.SetActive(on);
		}

		public void EnablePlusButton(bool on)
		{
			// Only read by SetPackCount, so the plus button state changes at the next count
			// change.
			_enablePlusButton = on;
		}

		public void ResetCardPackCount()
		{
			SetPackCount(1);
		}

		#region Unity callbacks

		private void Awake()
		{
			_cardPacksCounterLabel = Strings.Get(StringID.SHOP_BTN_CARD_PACK_BUY_MULTIPLE_PACK);
			_enablePlusButton = true;

			ResetCardPackCount();
		}

		public override void Show()
		{
			base.Show();
			SetPackCount(1);
			_minusButton.onClick.AddListener(MinusButtonPressedHander);
			_plusButton.onClick.AddListener(PlusButtonPressedHandler);
		}

		public override void Hide()
		{
			base.Hide();
			_minusButton.onClick.RemoveListener(MinusButtonPressedHander);
			_plusButton.onClick.RemoveListener(PlusButtonPressedHandler);
		}

		#endregion

		private void MinusButtonPressedHander()
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
			SetPackCount(_currentPackCount - 1);
		}

		private void PlusButtonPressedHandler()
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
			SetPackCount(_currentPackCount + 1);
		}

		private void SetPackCount(int packsCount)
		{
			var incremented = packsCount > _currentPackCount;
			_currentPackCount = Mathf.Clamp(packsCount, 1, _packCountLimit);
			// These use the requested count; at the ends of the range the buttons are disabled, so
			// presses never request 0 or one past the limit.
			_minusButton.interactable = packsCount > 1;
			_plusButton.interactable = _enablePlusButton && packsCount < _packCountLimit; 
			_cardPacksCounter.text = string.Format(_cardPacksCounterLabel, packsCount.ToString());
			RefreshCardPacksPrice();
			// Sound and image refresh happen only when the visible count changes: with five
			// images, going from 6 to 7 packs plays nothing.
			if (ShouldUpdateDisplayedCardPacks())
			{
				if (incremented)
				{
					SoundManager.Instance.PlaySound(_currentPackCount >= ChestPackThreshold ? GameSound.ShopAddChestPack : GameSound.ShopAddCardPack);
				}
				else
				{
					SoundManager.Instance.PlaySound(_currentPackCount >= ChestPackThreshold ? GameSound.ShopRemoveChestPack : GameSound.ShopRemoveCardPack);
				}
				RefreshDisplayedCardPacks();
			}
		}

		private void RefreshCardPacksPrice()
		{
			_currentPriceText.text = TotalPrice.ToString();
		}

		private void RefreshDisplayedCardPacks()
		{
			var nbCardPacksToDisplay = ComputeCardPacksToDisplay();

			for (var i = 0; i < _cardPacks.Length; i++)
			{
				_cardPacks[i].SetActive(nbCardPacksToDisplay > i);
			}
		}

		private int ComputeCardPacksToDisplay()
		{
			return Mathf.Clamp(_currentPackCount, 1, _cardPacks.Length);
		}

		private int ComputeDisplayedCardPacksCount()
		{
			var count = 1;
			// Starts at 1 and skips index 0, so the first image always counts as shown, matching
			// the minimum of 1 in ComputeCardPacksToDisplay.
			for (var i = 1; i < _cardPacks.Length; i++)
			{
				if (_cardPacks[i].activeSelf)
				{
					count++;
				}
			}

			return count;
		}

		private bool ShouldUpdateDisplayedCardPacks()
		{
			return ComputeCardPacksToDisplay() != ComputeDisplayedCardPacksCount();
		}

	}
}
