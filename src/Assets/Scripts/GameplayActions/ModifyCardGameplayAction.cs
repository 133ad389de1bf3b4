/*
 * Card-modification action whose fumble check picks a session query by modification type. Adding
 * an ability is tested first and returns directly. Every other type first fumbles on a zero
 * evaluated value, then checks that the target has the equipped card the modification would touch.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class ModifyCardGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private ModifyCardGameplayActionHolder _infos;

        public CardModificationType ModificationType { get { return _infos.ModificationType; } }

        public SlotType SlotType { get { return _infos.SlotType; } }

        public CardAbilities CardAbilities { get { return _infos.CardAbilities; } }
        
        public AttributeType ModifiedAttribute { get { return _infos.ModifiedAttribute; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as ModifyCardGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            if (_infos.ModificationType == CardModificationType.AddCardAbility)
            {
                // Fumbles when no card in the slot lacks the abilities; the zero-value check below
                // is never reached for this type.
                var hasConcernedCardWithoutAbilities = gameSession.HasPlayerEquipedCardInSpecifiedSlotWithoutAbility(TargetActor, _infos.SlotType, _infos.CardAbilities);

                return !hasConcernedCardWithoutAbilities;
            }
            
            // Any remaining type with an evaluated value of 0 fumbles before its own slot check;
            // e.g. a durability change worth 0 fumbles even with a durable card in the slot.
            if (gameSession.EvaluateActionValue(this) == 0)
                return true;

            if (_infos.ModificationType == CardModificationType.SetWeaponValue)
                return gameSession.GetWeapon(TargetActor) == null;

            if (_infos.ModificationType == CardModificationType.ModifyDurability)
            {
                var isSpecifiedSlotWithDurability = gameSession.HasPlayerEquipedCardInSpecifiedSlotWithDurability(TargetActor, _infos.SlotType);

                return !isSpecifiedSlotWithDurability;
            }

            if (_infos.ModificationType == CardModificationType.ModifyFading)
            {
                var isSpecifiedSlotWithFading = gameSession.HasPlayerEquipedCardInSpecifiedSlotWithFading(TargetActor, _infos.SlotType);

                return !isSpecifiedSlotWithFading;
            }

            if (_infos.ModificationType == CardModificationType.ModifyFadingAndDurability)
            {
                // The combined type needs only one of the two: durability or fading on the slot
                // card is enough to avoid a fumble.
                var slotValid = gameSession.HasPlayerEquipedCardInSpecifiedSlotWithDurability(TargetActor, _infos.SlotType)
                                || gameSession.HasPlayerEquipedCardInSpecifiedSlotWithFading(TargetActor, _infos.SlotType);

                return !slotValid;
            }
            
            // Types without a case here never fumble once their value is non-zero.
            return false;
        }
    }
}
