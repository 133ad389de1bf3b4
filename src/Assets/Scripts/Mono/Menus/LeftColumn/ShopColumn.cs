/*
 * Drives a shop side column: it shows a currency amount, exposes the click events of three buttons
 * and toggles how interactable they are. Each Show re-reads the current game config to show or
 * hide the game-currency button. Selection goes through a BasicMenuButtonGroup fetched from the
 * same GameObject on every call.
 */
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.NetworkClasses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class ShopColumn : LeftColumn
	{
		#region INSPECTOR
		[SerializeField]
		private TextMeshProUGUI _currencyText;
		[SerializeField]
		private Button _cardPacksButton;
		[SerializeField]
		private Button _gameCurrencyButton;
		[SerializeField]
		private Button _costumesButton;
		#endregion

		#region PUBLIC_METHODS
		public override void Show()
		{
			base.Show();
			// Runs on every show, so the button's visibility follows whatever the config reports
			// at that moment.
			UpdateGameCurrencyButton();
		}

		public void SetCurrency(int amount)
		{
			// Written as plain digits, e.g. 1500 appears as "1500".
			_currencyText.text = amount.ToString();
		}
		#endregion

		#region PROPRIETIES
		public Button.ButtonClickedEvent CardPacksButtonClicked
		{
			get { return _cardPacksButton.onClick; }
		}

		public Button.ButtonClickedEvent GameCurrencyButtonClicked
		{
			get { return _gameCurrencyButton.onClick; }
		}

		public Button.ButtonClickedEvent CostumesButtonClicked
		{
			get { return _costumesButton.onClick; }
		}
		#endregion
        
		public void SelectDefaultButton()
		{
			// The group is looked up on this GameObject each time. With no group, nothing is
			// selected.
			var btnGroup = GetComponent<BasicMenuButtonGroup>();
            
			if(btnGroup != null)
			{
				btnGroup.SelectButton(0);
			}
		}

		public void SelectCurrencyShopButton()
		{
			SelectButton(_gameCurrencyButton);
		}

		public void UpdateGameCurrencyButton()
		{
			GameConfig gameConfig = GameConfig.getCurrent();
			if (gameConfig.enableInAppPurchases)
			{
				_gameCurrencyButton.gameObject.SetActive(true);
			}
			else
			{
				_gameCurrencyButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Order matters: disabling all three first and then re-enabling card packs leaves only
		/// that button interactable.
		/// </summary>
		public void DisableAllButtonsButCardPack()
		{
			EnableAllButtons(false);
			_cardPacksButton.interactable = true;
		}

		public void EnableAllButtons(bool on)
		{
			_cardPacksButton.interactable = on;
			_gameCurrencyButton.interactable = on;
			_costumesButton.interactable = on;
		}

		/// <summary>
		/// Linear search that compares each group entry's Btn with the given button and selects the
		/// first match. With no match or no group, nothing changes.
		/// </summary>
		private void SelectButton(Button btn)
		{
			var btnGroup = GetComponent<BasicMenuButtonGroup>();
			if(btnGroup != null)
			{
				for(int i = 0; i < btnGroup.Buttons.Count; i++)
				{
					if(btnGroup.Buttons[i].Btn == btn)
					{
						btnGroup.SelectButton(i);
						break;
					}
				}
			}
		}
	}
}
