/*
 * Fills in and toggles the stat badges on a card's view: mana, weapon attack and range,
 * durability, fading, paid activation cost and a trap marker. Initialize reads a CardHolder's
 * printed values, while InitializeForGameplay reads a live Card's current values. Both run
 * InitializeCommon first and then show each badge only when its condition holds. SetAlpha fades
 * the badges that are shown. SetOverridenManaCost rewrites the mana number and colours it against
 * the base cost.
 */
using Assets.Scripts.DataHolders;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Mono.Common
{
	public class CardCharacteristicsModule : MonoBehaviour
	{	
		[SerializeField]
		private GameObject _manaArea;

		[SerializeField]
		private GameObject _weaponArea;

		[SerializeField]
		private GameObject _fadingArea;

		[SerializeField]
		private GameObject _durabilityArea;

        [SerializeField]
	    private GameObject _paidAbilityArea;

        [SerializeField]
        private GameObject _trapArea;

		[SerializeField]
		private TextMeshProUGUI _manaText;

		[SerializeField]
		private TextMeshProUGUI _attackValueText;

		[SerializeField]
		private TextMeshProUGUI _rangeValueText;

		[SerializeField]
		private TextMeshProUGUI _fadingValueText;

		[SerializeField]
		private TextMeshProUGUI _durabilityValueText;

        [SerializeField]
        private TextMeshProUGUI _paidAbilityValueText;
        
		/// <summary>
		/// A badge with no value to show is deactivated rather than left as it was, so calling this
		/// again on a reused view clears stale badges.
		/// </summary>
		public void Initialize(CardHolder cardInfo)
		{
			InitializeCommon(cardInfo);
			_manaText.text = cardInfo.ManaCost.ToString();

			if (cardInfo.Type == CardType.Weapon)
			{
                _weaponArea.SetActive(true);
                SetAttackInfo(cardInfo.GetAttackValue(), cardInfo.GetAttackRange());
			}
			else
			{
				_weaponArea.SetActive(false);
			}

		    // Durability shows only for Durability-type cards with a positive count, so a
		    // UsagesCount of 0 hides it even for that type.
		    if (cardInfo.ActivationType == CardActivationType.Durability &&
		        cardInfo.UsagesCount > 0)
		    {
		        _durabilityArea.SetActive(true);
		        _durabilityValueText.text = cardInfo.UsagesCount.ToString();
		    }
		    else
		    {
		        _durabilityArea.SetActive(false);
		    }

		    if (cardInfo.Fading > 0)
		    {
		        _fadingArea.SetActive(true);
		        _fadingValueText.text = cardInfo.Fading.ToString();
		    }
		    else
		    {
		        _fadingArea.SetActive(false);
		    }

		    if (cardInfo.ActivationType == CardActivationType.Pay)
		    {
                _paidAbilityArea.SetActive(true);
                _paidAbilityValueText.text = cardInfo.ActivationCost.ToString();
            }
		    else
		    {
                _paidAbilityArea.SetActive(false);
            }
		}

		public void InitializeForGameplay(Card logicCard)
		{
			InitializeCommon(logicCard.CardInfo);
			_manaText.text = logicCard.ManaCost.ToString();

			if (logicCard.IsWeapon)
			{
				_weaponArea.SetActive(true);
				SetAttackInfo(logicCard.GetAttackValue(), logicCard.GetAttackRange());
			}
			else
			{
				_weaponArea.SetActive(false);
			}

			if (logicCard.HasRemainingUsagesCount())
			{
				_durabilityArea.SetActive(true);
				_durabilityValueText.text = logicCard.GetRemainingUsagesCount().ToString();
			}
			else
			{
				_durabilityArea.SetActive(false);
			}

			// Visibility follows the card's printed Fading, while the number shown is the current
			// fading, so the badge stays up whatever GetCurrentFading returns.
			if (logicCard.CardInfo.Fading > 0)
			{
				_fadingArea.SetActive(true);
				_fadingValueText.text = logicCard.GetCurrentFading().ToString();
			}
			else
			{
				_fadingArea.SetActive(false);
			}

			if (logicCard.CardInfo.ActivationType == CardActivationType.Pay)
			{					
                _paidAbilityArea.SetActive(true);
                _paidAbilityValueText.text = logicCard.GetActivationCost().ToString();
            }
            else
		    {
                _paidAbilityArea.SetActive(false);
            }
		}

		private void InitializeCommon(CardHolder cardInfo)
		{		
			// Unknown cards hide the mana badge. This runs before each entry point writes its own
			// mana text.
			_manaArea.SetActive(!cardInfo.IsUnknown);
            _trapArea.SetActive(cardInfo.IsTrap);
        }

		private void SetAttackInfo(int attackVal, int attackRange)
		{
			_attackValueText.text = attackVal.ToString();
			_rangeValueText.text = attackRange.ToString();
		}

		/// <summary>
		/// GetComponentInChildren skips inactive objects by default, so each badge image is looked
		/// up only when its area is active. The text fields are faded regardless.
		/// </summary>
		public void SetAlpha(float alpha)
		{
			// ManaCost can be overriden
			if (_manaArea.activeSelf)
			{
				_manaArea.GetComponentInChildren<Image>().SetAlpha(alpha);
			}
			if (_weaponArea.activeSelf)
			{
				_weaponArea.GetComponentInChildren<Image>().SetAlpha(alpha);
			}
			if (_fadingArea.activeSelf)
			{
				_fadingArea.GetComponentInChildren<Image>().SetAlpha(alpha);
			}
			if (_durabilityArea.activeSelf)
			{
				_durabilityArea.GetComponentInChildren<Image>().SetAlpha(alpha);
			}	

            _attackValueText.SetAlpha(alpha);
			_rangeValueText.SetAlpha(alpha);
			_fadingValueText.SetAlpha(alpha);
			_durabilityValueText.SetAlpha(alpha);
		}

		public void SetOverridenManaCost(int manaCost, int manaCostBase)
		{
			_manaText.text = manaCost.ToString();

			// White means the cost equals its base. For example, 5 against a base of 3 turns red,
			// and 2 against 3 turns green.
			Color color = Color.white;
			if (manaCost != manaCostBase)
			{
				if (manaCost > manaCostBase)
				{
					color = Color.red;	
				}
				else
				{
					color = Color.green;
				}
			}
			_manaText.color = color;
		}
	}
}
