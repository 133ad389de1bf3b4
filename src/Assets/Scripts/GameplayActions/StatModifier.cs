/*
 * Runtime stat modifiers: the base class ties a modifier to an owner card, an owner player, a
 * source holder and an end condition, and optionally to the one card it applies on. Subclasses add
 * what is modified: an attribute value, a special skill or a card cost.
 */
using Assets.Scripts;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.GameplayActions
{
    public class StatModifier : System.ICloneable
    {
        private int _ownerCardId;
        private ActorType _ownerPlayer;
        private StatModifierActionHolder _ownerInfos;
        private StatModifierEndCondition _endCondition;
        /// <summary>
        /// -1 means not bound to a card, so IsCompatibleWithCard accepts every card id; any other
        /// value accepts only that id.
        /// </summary>
        private int _appliedOnCardId = -1;

        public int OwnerCardId { get { return _ownerCardId; } set { _ownerCardId = value; } }

        public ActorType OwnerPlayer { get { return _ownerPlayer; } set { _ownerPlayer = value; } }

        public StatModifierActionHolder OwnerInfos { get { return _ownerInfos; } set { _ownerInfos = value; } }

        public int AppliedOnCardId { get { return _appliedOnCardId; } set { _appliedOnCardId = value; } }
        
        public StatModifierEndCondition EndCondition { get { return _endCondition; } set { _endCondition = value; } }

        public object Clone()
        {
            // Shallow copy: the clone shares the same source holder object with the original.
            return MemberwiseClone();
        }

        public bool IsCompatibleWithCard(int cardId)
        {
            return _appliedOnCardId == -1 || _appliedOnCardId == cardId;
        }

        public bool WillExpireAfterBeginningOfNextTurn()
        {
            // Both the beginning-of-next-turn and end-of-turn conditions count as expiring by the
            // start of the next turn.
            return EndCondition == StatModifierEndCondition.BeginningOfNextTurn
                   || EndCondition == StatModifierEndCondition.EndOfTurn;
        }
    }

    public class AttributeStatModifier : StatModifier
    {
        /// <summary>
        /// Defaults to weapon attack value with a value of 1 until set.
        /// </summary>
        private AttributeType _attribute = AttributeType.WeaponAttackValue;
        private int _value = 1;

        public AttributeType Attribute { get { return _attribute; } set { _attribute = value; } }

        public int Value { get { return _value; } set { _value = value; } }
    }

    public class SpecialSkillStatModifier : StatModifier
    {
        private SpecialSkill _specialSkill;

        public SpecialSkill SpecialSkill { get { return _specialSkill; } set { _specialSkill = value; } }
    }

    public class CardCostStatModifier : StatModifier
    {
        private int _costModification;
        private CardType _cardType = CardType.Any;

        public CardType CardType { get { return _cardType; } set { _cardType = value; } }

        public int CostModification { get { return _costModification; } set { _costModification = value; } }
    }
}
