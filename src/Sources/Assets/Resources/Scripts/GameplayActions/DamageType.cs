using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum DamageType
    {
        /// <summary>
        /// Any kind of damage
        /// </summary>
        Any,
        /// <summary>
        /// Damage from Combat
        /// </summary>
        CombatDamage,
        LifeLoss,
        Poison,
    }
}
