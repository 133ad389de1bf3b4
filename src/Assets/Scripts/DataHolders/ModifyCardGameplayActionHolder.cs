/*
 * Holds the serializable settings for a card-modifying gameplay action, and links them to
 * ModifyCardGameplayAction through the base holder's Type and ActionClass. The fields carry both
 * Unity and FullSerializer attributes. CanGiveCardAbility lets callers ask whether this holder
 * grants a given ability.
 */
using Assets.Scripts.GameplayActions;
using System;
using UnityEngine;
using FullSerializer;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class ModifyCardGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private CardModificationType _modificationType;

        [fsProperty]
        [SerializeField]
        private SlotType _slotType;

        [fsProperty]
        [SerializeField]
        private AttributeType _modifiedAttribute;

        /// <summary>
        /// Defaults to Heavy, so an AddCardAbility holder whose abilities are never set grants
        /// Heavy.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private CardAbilities _cardAbilities = CardAbilities.Heavy;

        public ModifyCardGameplayActionHolder()
        {
            // Set here so every instance reports the ModifyCard type and action class without
            // further setup.
            Type = GameplayActionType.ModifyCard;
            ActionClass = typeof(ModifyCardGameplayAction);
        }

        public CardModificationType ModificationType { get { return _modificationType; } set { _modificationType = value; } }
        public SlotType SlotType { get { return _slotType; } set { _slotType = value; } }
        public CardAbilities CardAbilities { get { return _cardAbilities; } set { _cardAbilities = value; } }
        public AttributeType ModifiedAttribute { get { return _modifiedAttribute; } set { _modifiedAttribute = value; } }

        public override bool CanGiveCardAbility(CardAbilities ability)
        {
            // Only the AddCardAbility mode can grant an ability; in any other mode the result is
            // false whatever abilities are stored.
            return ModificationType == CardModificationType.AddCardAbility && CardAbilities.Has(ability);
        }
    }
}
