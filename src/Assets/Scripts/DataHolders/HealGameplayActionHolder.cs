/*
 * Serializable data record for a heal action. Besides setting its tag and class, it answers yes to
 * the heal query.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class HealGameplayActionHolder : GameplayActionHolder
    {
        public HealGameplayActionHolder()
        {
            Type = GameplayActionType.Heal;
            ActionClass = typeof(HealGameplayAction);
        }

        /// <summary>
        /// Unconditional. An attack whose follow-up action is this holder also reports true,
        /// through the forwarding in AttackGameplayActionHolder.
        /// </summary>
        public override bool CanHeal()
        {
            return true;
        }
    }
}
