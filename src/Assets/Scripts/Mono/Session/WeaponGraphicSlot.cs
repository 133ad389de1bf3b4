/*
 * Shows a weapon card's attack and range values in a slot and toggles the slot's extra layouts
 * with the card's state. Base values come from the card's CardInfo and current values from the UI
 * card, and each number is coloured by comparing the two. Showing or hiding the mini card also
 * shows or hides the stats area. The active and inactive layouts follow the card's activation
 * status, and both are hidden for an empty slot or a card with no activation type.
 */
using UnityEngine;
using TMPro;

namespace Assets.Scripts.Mono.Session
{
    public class WeaponGraphicSlot : GraphicSlot
    {
        [SerializeField] private GameObject _characteristicsArea;
        [SerializeField] private GameObject _activeAttackIcon;
        [SerializeField] private GameObject _activeRangeIcon;
        [SerializeField] private GameObject _disabledAttackIcon;
        [SerializeField] private GameObject _disabledRangeIcon;

        [SerializeField] private GameObject _activeLayout;
        [SerializeField] private GameObject _unactiveLayout;

        [SerializeField] private TextMeshProUGUI _attackValueText;
        [SerializeField] private TextMeshProUGUI _rangeValueText;

        public override void DisplayMiniCardInSlot(Sprite sprite, Card logicCard)
        {
            base.DisplayMiniCardInSlot(sprite, logicCard);
            _characteristicsArea.SetActive(true);
        }

        public override void HideMiniCard()
        {
            base.HideMiniCard();
            _characteristicsArea.SetActive(false);
        }

        public override void UpdateSpecialSlot()
        {
            base.UpdateSpecialSlot();
            // Refreshes the displayed numbers from UiLogicCard after the base class update, which
            // needs a card present in the slot.
            SetAttackInfo(UiLogicCard.GetAttackValue(), UiLogicCard.GetAttackRange());
        }

        public override void SetActivityState(CardActivationStatus activationStatus)
        {
            base.SetActivityState(activationStatus);

            // Heavy and AlreadyUsedThisTurn show the inactive layout, and every other status with
            // an activation type shows the active one.
            var disabled = activationStatus == CardActivationStatus.Heavy || activationStatus == CardActivationStatus.AlreadyUsedThisTurn;
            if (activationStatus != CardActivationStatus.DoesNotHaveActivationType)
            {
                _activeLayout.SetActive(!disabled);
                _unactiveLayout.SetActive(disabled);
            }
            else
            {
                // Cards without an activation type show neither layout.
                _activeLayout.SetActive(false);
                _unactiveLayout.SetActive(false);
            }
        }

        public override void SetEmptyState()
        {
            base.SetEmptyState();

            _activeLayout.SetActive(false);
            _unactiveLayout.SetActive(false);
        }

        public override SlotType Type
        {
            get { return SlotType.Weapon; }
        }

        public TextMeshProUGUI AttackValueText
        {
            get { return _attackValueText; }
        }

        public TextMeshProUGUI RangeValueText
        {
            get { return _rangeValueText; }
        }

        public GameObject CurrentAttackIcon
        {
            // Returns whichever attack icon variant is currently visible, judged by the active
            // icon's own activeSelf flag.
            get { return _activeAttackIcon.activeSelf ? _activeAttackIcon : _disabledAttackIcon; }
        }

        public GameObject CurrentRangeIcon
        {
            get { return _activeRangeIcon.activeSelf ? _activeRangeIcon : _disabledRangeIcon; }
        }

        /// <summary>
        /// Compares against the text as displayed, so any formatting other than plain
        /// int.ToString() would never match.
        /// </summary>
        public bool IsCurrentDisplayedAttackValue(int val)
        {
            return _attackValueText.text.Equals(val.ToString());
        }

        public bool IsCurrentDisplayedRangeValue(int val)
        {
            return _rangeValueText.text.Equals(val.ToString());
        }

        private void SetAttackInfo(int attackValue, int attackRange)
        {
            _attackValueText.text = attackValue.ToString();
            _rangeValueText.text = attackRange.ToString();

            _attackValueText.color = ComputeTextColor(attackValue,
                UiLogicCard.CardInfo.GetAttackValue());
            _rangeValueText.color = ComputeTextColor(attackRange,
                UiLogicCard.CardInfo.GetAttackRange());
        }

        /// <summary>
        /// White when the current value equals the base, green above it and red below it. For
        /// example, current 5 against base 3 gives green, and 2 against 3 gives red.
        /// </summary>
        public static Color ComputeTextColor(int currentValue, int valueBase)
        {
            Color textColor = Color.white;

            if (currentValue != valueBase)
            {
                textColor = currentValue > valueBase ? Color.green : Color.red;
            }
            return textColor;
        }
    }
}
