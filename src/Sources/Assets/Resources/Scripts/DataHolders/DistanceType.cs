/*
 * How a distance is given: as a constant or as the player's range.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum DistanceType
    {
        Constant,
        PlayerRange
    }
}
