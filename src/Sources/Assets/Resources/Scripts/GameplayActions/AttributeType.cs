/*
 * Attributes an action can refer to, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum AttributeType
    {
        None,
        Moves,
        Armor,
        Energy,
        CardsInHand,
        WeaponAttackValue,
        WeaponRangeValue,
    }
}
