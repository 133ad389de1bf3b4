/*
 * Serializable data record for a damage modifier, keyed by damage type, attack type and card type.
 * It exposes TargetPlayer as a settable override and recognises one fixed combination as a
 * backstab modifier.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class DamageModifierActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private DamageType _damageType;

        [fsProperty]
        [SerializeField]
        private AttackType _attackType;

        [fsProperty]
        [SerializeField]
        private CardType _cardType = CardType.Any;

        public DamageModifierActionHolder()
        {
            Type = GameplayActionType.ModifyDamage;
            ActionClass = typeof(DamageModifierAction);
        }

        /// <summary>
        /// Reads and writes the base class's _targetPlayer field directly.
        /// </summary>
        public override PlayerType TargetPlayer
        {
            get { return _targetPlayer; }
            set { _targetPlayer = value; }
        }

        public CardType CardType { get { return _cardType; } set { _cardType = value; } }
        public DamageType DamageType { get { return _damageType; } set { _damageType = value; } }
        public AttackType AttackType { get { return _attackType; } set { _attackType = value; } }

        /// <summary>
        /// All four tests must hold. These are: the player side is the target, the card type is the
        /// enum's zero value default(CardType), the damage is combat damage, and the attack type is
        /// Backstab. Changing any one of them makes the answer false.
        /// </summary>
        public override bool IsReferencingBackstab()
        {
            return TargetPlayer == PlayerType.Player &&
                CardType == default(CardType) &&
                DamageType == DamageType.CombatDamage &&
                AttackType == AttackType.Backstab;
        }
    }
}
