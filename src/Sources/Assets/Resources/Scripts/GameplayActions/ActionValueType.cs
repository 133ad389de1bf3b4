/*
 * Whether an action value is a constant or read from an attribute.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum ActionValueType
    {
        Constant,
        Attribute
    }
}
