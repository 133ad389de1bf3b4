/*
 * Serializable data record for a direct damage action. It stores the kind of damage and how the
 * damage is shown.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class InflictDamageGameplayActionHolder : GameplayActionHolder
    {
        /// <summary>
        /// Defaults to CombatDamage, which is shown as Punch, whereas an attack defaults to Claws.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private DamageType _damageType = DamageType.CombatDamage;

        [fsProperty]
        [SerializeField]
        private VisualDamageType _visualDamageType = VisualDamageType.Punch;

        public InflictDamageGameplayActionHolder()
        {
            Type = GameplayActionType.InflictDamage;
            ActionClass = typeof(InflictDamageGameplayAction);
        }

        public DamageType DamageType { get { return _damageType; } set { _damageType = value; } }
        public VisualDamageType VisualDamageType { get { return _visualDamageType; } set { _visualDamageType = value; } }
    }
}
