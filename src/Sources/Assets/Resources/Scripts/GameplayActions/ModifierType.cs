/*
 * What a modifier targets: an attribute, a special skill or a card cost.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum ModifierType
    {
        Attribute,
        SpecialSkill,
        CardCost,
    }
}
