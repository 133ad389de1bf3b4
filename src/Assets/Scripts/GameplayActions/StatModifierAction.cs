/*
 * Stat-modifier action that exposes its holder's modifier settings and carries extra state set by
 * callers: an owner card id, an invert-owner flag and a weapon card id. Its fumble check and its
 * weapon-bonus test both key on attribute modifiers of weapon attack or range value.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class StatModifierAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private StatModifierActionHolder _infos;
        /// <summary>
        /// Serialized, and set through RegisterCardId rather than read from the holder.
        /// </summary>
        [fsProperty, SerializeField]
        private int _ownerCardId;

        public int OwnerCardId { get { return _ownerCardId; } }

        /// <summary>
        /// Not marked for serialization, unlike the owner card id; it changes only through the
        /// property.
        /// </summary>
        private bool _invertOwner;
        public bool InvertOwner { get { return _invertOwner; } set { _invertOwner = value; } }

        /// <summary>
        /// -1 until a weapon card id is assigned.
        /// </summary>
        private int _weaponCardId = -1;
        public int WeaponCardId { get { return _weaponCardId; } set { _weaponCardId = value; } }

        public bool IsWeaponModifier
        {
            get { return ModifierType == ModifierType.Attribute && (Attribute == AttributeType.WeaponAttackValue || Attribute == AttributeType.WeaponRangeValue) ; }
        }

        public ModifierType ModifierType { get { return _infos.ModifierType; } }

        public AttributeType Attribute { get { return _infos.Attribute; } }

        public SpecialSkill SpecialSkill { get { return _infos.SpecialSkill; } }

        public StatModifierEndCondition EndCondition { get { return _infos.EndCondition; } }

        public StatModifierActionHolder Infos { get { return _infos; } }

        public bool IsMoveModifier { get { return _infos.ModifierType == ModifierType.Attribute && _infos.Attribute == AttributeType.Moves; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as StatModifierActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public void RegisterCardId(int cardId)
        {
            _ownerCardId = cardId;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            // Only weapon attack or range modifiers can fumble, and only when the target has no
            // weapon; every other modifier never fumbles.
            if (_infos.ModifierType == ModifierType.Attribute)
            {
                if (_infos.Attribute == AttributeType.WeaponAttackValue
                    || _infos.Attribute == AttributeType.WeaponRangeValue)
                    return gameSession.GetWeapon(TargetActor) == null;
            }

            return false;
        }

        public override bool DoesGiveOneTurnTemporaryWeaponBonus()
        {
            // True only for a weapon attack or range modifier that ends at the beginning of next
            // turn or at end of turn, the same pair
            // StatModifier.WillExpireAfterBeginningOfNextTurn accepts.
            return _infos.ModifierType == ModifierType.Attribute &&
                   (_infos.Attribute == AttributeType.WeaponAttackValue
                    || _infos.Attribute == AttributeType.WeaponRangeValue)
                   && (_infos.EndCondition == StatModifierEndCondition.BeginningOfNextTurn ||
                       _infos.EndCondition == StatModifierEndCondition.EndOfTurn);
        }
    }
}
