/*
 * Maps action and requirement types to fresh, empty objects: GetHolder builds the data holder,
 * GetAction builds the matching action, and GetRequirementHolder builds a launch-requirement
 * holder. For the shown actions, GetHolder and GetAction called with the same type yield the
 * holder subtype that the action's ResolveInfos casts to. The two switches must therefore be kept
 * in step when a type is added, or the action ends up with null data. No state is shared, and each
 * call returns a new instance.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    public static class GameplayActionHolderFactory
    {
        public static GameplayActionHolder GetHolder(GameplayActionType actionType)
        {
            switch (actionType)
            {
                // Choose gets a plain base holder: it has no action class, so GetAction rejects it
                // while GetHolder still produces data for it.
                case GameplayActionType.Choose:
                    return new GameplayActionHolder();
                case GameplayActionType.AbsorbDamage:
                    return new AbsorbDamageGameplayActionHolder();
                case GameplayActionType.Attack:
                    return new AttackGameplayActionHolder();
                case GameplayActionType.CardStatus:
                    return new CardStatusGameplayActionHolder();
                case GameplayActionType.Draw:
                    return new DrawGameplayActionHolder();
                case GameplayActionType.Energy:
                    return new EnergyGameplayActionHolder();
                case GameplayActionType.Fury:
                    return new UnleashFuryGameplayActionHolder();
                case GameplayActionType.Heal:
                    return new HealGameplayActionHolder();
                case GameplayActionType.InflictDamage:
                    return new InflictDamageGameplayActionHolder();
                case GameplayActionType.ModifyCard:
                    return new ModifyCardGameplayActionHolder();
                // ModifyDamage and ModifyStats use the DamageModifier and StatModifier holders,
                // which DamageModifierAction and StatModifierAction cast to in ResolveInfos.
                case GameplayActionType.ModifyDamage:
                    return new DamageModifierActionHolder();
                case GameplayActionType.ModifyStats:
                    return new StatModifierActionHolder();
                case GameplayActionType.Move:
                    return new MoveGameplayActionHolder();
                case GameplayActionType.MoveCard:
                    return new MoveCardGameplayActionHolder();
                case GameplayActionType.Status:
                    return new StatusGameplayActionHolder();
                // Any type without a case throws, so a newly added enum value fails here until it
                // is mapped.
                default:
                    throw new Exception("unsupported gameplay action type");
            }
        }

        /// <summary>
        /// Returns an action without a holder; ResolveInfos must be given a matching holder before
        /// any property that reads it.
        /// </summary>
        public static GameplayAction GetAction(GameplayActionType actionType)
        {
            switch (actionType)
            {
                case GameplayActionType.AbsorbDamage:
                    return new AbsorbDamageGameplayAction();
                case GameplayActionType.Attack:
                    return new AttackGameplayAction();
                case GameplayActionType.CardStatus:
                    return new CardStatusGameplayAction();
                case GameplayActionType.Draw:
                    return new DrawGameplayAction();
                case GameplayActionType.Energy:
                    return new EnergyGameplayAction();
                case GameplayActionType.Fury:
                    return new UnleashFuryGameplayAction();
                case GameplayActionType.Heal:
                    return new HealGameplayAction();
                case GameplayActionType.InflictDamage:
                    return new InflictDamageGameplayAction();
                case GameplayActionType.ModifyCard:
                    return new ModifyCardGameplayAction();
                case GameplayActionType.ModifyDamage:
                    return new DamageModifierAction();
                case GameplayActionType.ModifyStats:
                    return new StatModifierAction();
                case GameplayActionType.Move:
                    return new MoveGameplayAction();
                case GameplayActionType.MoveCard:
                    return new MoveCardGameplayAction();
                case GameplayActionType.Status:
                    return new StatusGameplayAction();
                // Choose falls through to the same exception as unknown values, so callers must
                // handle it before asking for an action object.
                case GameplayActionType.Choose:
                default:
                    throw new Exception("unsupported gameplay action type");
            }
        }

        /// <summary>
        /// Unlike the other two methods this one never throws: unmatched requirement types get the
        /// base LaunchRequirementHolder.
        /// </summary>
        public static LaunchRequirementHolder GetRequirementHolder(RequirementType actionType)
        {
            switch (actionType)
            {
                case RequirementType.Distance:
                    return new DistanceRequirementHolder();
                case RequirementType.Status:
                    return new StatusRequirementHolder();
                case RequirementType.Attribute:
                    return new AttributeRequirementHolder();
                default:
                    return new LaunchRequirementHolder();
            }
        }
    }
}
