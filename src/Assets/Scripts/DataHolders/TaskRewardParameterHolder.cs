/*
 * Describes one task reward as serializable data: a VIP flag, a reward type and value id, an
 * amount type with minimum, maximum and randomness values, a gift-box flag and nested card
 * details. There is no logic here; each property only reads or writes its backing field. Like the
 * other holders, every field is marked for both Unity serialization and FullSerializer.
 */
using System;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class TaskRewardParameterHolder
    {
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private bool _isVipReward;
        [FullSerializer.fsProperty, UnityEngine.SerializeField] private RewardType _rewardType;
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private int _valueId;
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private RewardAmountType _amountType;
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private int _minAmount;
        [FullSerializer.fsProperty, UnityEngine.SerializeField] private int _maxAmount;
        [FullSerializer.fsProperty, UnityEngine.SerializeField] private int _randomness;
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private bool _isInGiftBox;
        /// <summary>
        /// Starts as a new instance, so a freshly built holder has card details to edit. The public
        /// setter can still replace it with any value, including null.
        /// </summary>
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private RewardCardInfoHolder _rewardCardInfo = new RewardCardInfoHolder();

        /// <summary>
        /// The explicit numbers fix each member's underlying integer, so reordering the members
        /// does not change the values already stored.
        /// </summary>
        public enum RewardAmountType
        {
            SingleValue = 0,
            Range = 1
        }

        public RewardType RewardType
        {
            get { return _rewardType; }
            set { _rewardType = value; }
        }

        public RewardCardInfoHolder RewardCardInfo
        {
            get { return _rewardCardInfo; }
            set { _rewardCardInfo = value; }
        }

        public int ValueId
        {
            get { return _valueId; }
            set { _valueId = value; }
        }

        public RewardAmountType AmountType
        {
            get { return _amountType; }
            set { _amountType = value; }
        }

        public int MinAmount
        {
            get { return _minAmount; }
            set { _minAmount = value; }
        }

        public int MaxAmount
        {
            get { return _maxAmount; }
            set { _maxAmount = value; }
        }

        public int Randomness
        {
            get { return _randomness; }
            set { _randomness = value; }
        }

        public bool IsInGiftBox
        {
            get { return _isInGiftBox; }
            set { _isInGiftBox = value; }
        }

        public bool IsVipReward
        {
            get { return _isVipReward; }
            set { _isVipReward = value; }
        }
    }
}
