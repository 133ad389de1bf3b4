/*
 * Kinds of card modification, from AddCardAbility (0) to ModifyDurability (4).
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum CardModificationType
    {
        AddCardAbility,
        SetWeaponValue,
        ModifyFadingAndDurability,
        ModifyFading,
        ModifyDurability,
    }
}
