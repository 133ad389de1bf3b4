/*
 * Serializable data record for a stat modifier. It stores the modifier type, the attribute, a
 * special skill, a card type and an end condition. It replaces the base equality check with one
 * that also compares the modifier-specific settings, so callers can spot modifiers that match.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class StatModifierActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private ModifierType _modifierType;

        [fsProperty]
        [SerializeField]
        private AttributeType _attribute;

        [fsProperty]
        [SerializeField]
        private SpecialSkill _specialSkill;

        [fsProperty]
        [SerializeField]
        private CardType _cardType = CardType.Any;

        /// <summary>
        /// No initializer, so it uses the first member of StatModifierEndCondition.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private StatModifierEndCondition _endCondition;

        public StatModifierActionHolder()
        {
            Type = GameplayActionType.ModifyStats;
            ActionClass = typeof(StatModifierAction);
        }

        public ModifierType ModifierType { get { return _modifierType; } set { _modifierType = value; } }
        public AttributeType Attribute { get { return _attribute; } set { _attribute = value; } }
        public SpecialSkill SpecialSkill { get { return _specialSkill; } set { _specialSkill = value; } }
        public CardType CardType { get { return _cardType; } set { _cardType = value; } }
        public StatModifierEndCondition EndCondition { get { return _endCondition; } set { _endCondition = value; } }

        /// <summary>
        /// Returns false at once when other is null or of another holder type. Otherwise it needs
        /// the base comparison plus equal ModifierType, Attribute, SpecialSkill and EndCondition.
        /// CardType is not compared. Two modifiers that differ only in card type, say Any against
        /// one specific type, still count as equal.
        /// </summary>
        public override bool IsEqual(GameplayActionHolder other)
        {
            var statModifierFromOther = other as StatModifierActionHolder;
            if (statModifierFromOther == null) return false;

            return base.IsEqual(other) &&
                statModifierFromOther.ModifierType == _modifierType &&
                statModifierFromOther.Attribute == _attribute &&
                statModifierFromOther.SpecialSkill == _specialSkill &&
                statModifierFromOther.EndCondition == _endCondition;
        }
    }
}
