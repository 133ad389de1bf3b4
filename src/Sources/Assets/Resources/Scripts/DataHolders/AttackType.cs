/*
 * Attack categories, with Any as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum AttackType
    {
        Any,
        Backstab,
        Front,
        Back,
        Cornered,
        Ranged,
        Contact,
        Centered,
    }
}
