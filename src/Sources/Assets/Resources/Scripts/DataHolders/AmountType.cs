/*
 * How an amount is given: as a constant or as all of it.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum AmountType
    {
        Constant,
        All
    }
}
