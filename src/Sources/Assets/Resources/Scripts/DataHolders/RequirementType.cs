/*
 * Kinds of requirement, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum RequirementType
    {
        None,
        Distance,
        Status,
        Attribute
    }
}
