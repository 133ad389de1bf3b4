/*
 * What emits an attack: a Weapon (0) or a Spell (1).
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum AttackEmitterType
    {
        Weapon,
        Spell,
    }
}
