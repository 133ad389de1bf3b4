/*
 * Serializable data record for an attack gameplay action. It holds the damage value, range, visual
 * style, guard bypass and an optional nested follow-up action, and the constructor aims it at the
 * opponent. The status, heal and reference queries inherited from GameplayActionHolder do not look
 * at the attack itself. They forward to the nested action, so an attack answers them only through
 * what its follow-up does. Editors and FullSerializer reach every stored field through both
 * Unity's SerializeField and fsProperty.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class AttackGameplayActionHolder : GameplayActionHolder
    {
        /// <summary>
        /// Damage amount, which starts at 1, as _range does, so a freshly created attack is never
        /// zero.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _value = 1;

        [fsProperty]
        [SerializeField]
        private int _range = 1;

        [fsProperty]
        [SerializeField]
        private VisualDamageType _visualDamageType = VisualDamageType.Claws;

        [fsProperty]
        [SerializeField]
        private bool _hasAdditionalActionAfterAttack = false;

        [fsProperty]
        [SerializeField]
        private bool _ignoreGuard = false;

        /// <summary>
        /// Nested action that is itself polymorphic data. Every query override below reads it first
        /// and treats null as having no effect.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private GameplayActionHolder _additionalAction = null;

        /// <summary>
        /// Has no serialization attributes, unlike the fields above, so Unity does not persist it;
        /// its value lives only on the instance.
        /// </summary>
        private AttackEmitterType _emitterType;

        /// <summary>
        /// TargetPlayer defaults to Opponent here, after the base has run, so attacks start aimed
        /// at the other side.
        /// </summary>
        public AttackGameplayActionHolder()
        {
            Type = GameplayActionType.Attack;
            ActionClass = typeof(AttackGameplayAction);
            TargetPlayer = PlayerType.Opponent;
        }

        public int Value { get { return _value; } set { _value = value; } }
        public int Range { get { return _range; } set { _range = value; } }
        public VisualDamageType VisualDamageType { get { return _visualDamageType; } set { _visualDamageType = value; } }
        public bool HasAdditionalActionAfterAttack { get { return _hasAdditionalActionAfterAttack; } set { _hasAdditionalActionAfterAttack = value; } }
        public bool IgnoreGuard { get { return _ignoreGuard; } set { _ignoreGuard = value; } }
        public GameplayActionHolder AdditionalAction { get { return _additionalAction; } set { _additionalAction = value; } }
        public AttackEmitterType EmitterType { get { return _emitterType; } set { _emitterType = value; } }

        /// <summary>
        /// Reports the flag alone. A holder with the flag set but _additionalAction left null still
        /// answers true.
        /// </summary>
        public override bool IsAttackActionWithAfterAttackAction()
        {
            return HasAdditionalActionAfterAttack;
        }

        /// <summary>
        /// For example, an attack whose follow-up is a CardStatusGameplayActionHolder with Status X
        /// returns true for X, and an attack with no follow-up returns false. CanHeal and the two
        /// IsReferencing overrides below use the same null-guarded forwarding.
        /// </summary>
        public override bool CanInflictCardStatus(CardStatus cardStatus)
        {
            return _additionalAction != null && _additionalAction.CanInflictCardStatus(cardStatus);
        }

        public override bool CanHeal()
        {
            return _additionalAction != null && _additionalAction.CanHeal();
        }

        public override bool IsReferencingCardStatus(CardStatus status)
        {
            return _additionalAction != null && _additionalAction.IsReferencingCardStatus(status);
        }

        public override bool IsReferencingCharacterStatus(CharacterStatus status)
        {
            return _additionalAction != null && _additionalAction.IsReferencingCharacterStatus(status);
        }
    }
}
