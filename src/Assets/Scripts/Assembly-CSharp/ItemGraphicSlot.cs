/*
 * Extends the card slot for items with a paid-ability cost badge and a trap indicator. Each
 * override calls the base slot first and then updates these extra parts. CurrentUsesText and
 * CurrentUsesArea prefer the paid-ability badge when it is shown, then fall back to the
 * durability-or-fading choice.
 */
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
namespace Assets.Scripts.Mono.Session
{
	public class ItemGraphicSlot : GraphicSlot
	{
		[SerializeField]
		private GameObject _paidAbilityArea;
		[SerializeField]
		private GameObject _paidAbilityActiveSlot;
		[SerializeField]
		private GameObject _paidAbilityUnactiveSlot;
		[SerializeField]
		private TextMeshProUGUI _paidAbilityText;
		[SerializeField]
		private GameObject _trapIndicator;
		public override SlotType Type
		{
			get
			{
				return SlotType.Item;
			}
		}
		public TextMeshProUGUI PaidAbilityText
		{
			get
			{
				return _paidAbilityText;
			}
		}
		public override TextMeshProUGUI CurrentUsesText
		{
			get
			{
				if (_paidAbilityArea.activeSelf)
				{
					return _paidAbilityText;
				}
				return base.CurrentUsesText;
			}
		}
		public override GameObject CurrentUsesArea
		{
			get
			{
				if (_paidAbilityArea.activeSelf)
				{
					return _paidAbilityArea;
				}
				return base.CurrentUsesArea;
			}
		}
		public override void DisplayMiniCardInSlot(Sprite sprite, Card logicCard)
		{
			base.DisplayMiniCardInSlot(sprite, logicCard);
			// Set after the base call, which has already stored the card and refreshed the
			// counters.
			_trapIndicator.SetActive(logicCard.IsTrap);
		}
		public override void UpdateSpecialSlot()
		{
			base.UpdateSpecialSlot();
			// Reads the card stored by the base, so the slot must already hold a card; a face-down
			// card or one without a payable ability hides the cost badge.
			if (!base.UiLogicCard.FaceDown)
			{
				if (base.UiLogicCard.FaceDown || !base.UiLogicCard.HasPayableAbility())
				{
					HidePaidAbilityArea();
				}
				else
				{
					DisplayPaidAbilityArea(base.UiLogicCard.GetActivationCost());
				}
			}
			else
			{
				HidePaidAbilityArea();
			}
		}
		public override void HideMiniCard()
		{
			base.HideMiniCard();
			HidePaidAbilityArea();
			_trapIndicator.SetActive(false);
		}
		public override void SetActivityState(CardActivationStatus activationStatus)
		{
			base.SetActivityState(activationStatus);
			// Unlike the base counters, the cost badge shows as active only for Activable, even
			// for a fading card.
			bool activable = activationStatus == CardActivationStatus.Activable;
			_paidAbilityActiveSlot.SetActive(activable);
			_paidAbilityUnactiveSlot.SetActive(!activable);
		}
		private void DisplayPaidAbilityArea(int remaining)
		{
			DisplaySpecialArea(_paidAbilityArea, _paidAbilityText, remaining, true);
		}
		private void HidePaidAbilityArea()
		{
			DisplaySpecialArea(_paidAbilityArea, _paidAbilityText, 0, false);
		}
	}
}
