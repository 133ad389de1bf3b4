/*
 * Serializable data record for an absorb-damage gameplay action. Its constructor sets only the
 * GameplayActionType tag and the action class type, and it adds no fields of its own.
 */
using Assets.Scripts.GameplayActions;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class AbsorbDamageGameplayActionHolder : GameplayActionHolder
    {
        public AbsorbDamageGameplayActionHolder()
        {
            Type = GameplayActionType.AbsorbDamage;
            ActionClass = typeof(AbsorbDamageGameplayAction);
        }
    }
}
