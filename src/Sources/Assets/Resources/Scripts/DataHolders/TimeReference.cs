/*
 * Whether a time is before or after a reference time.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum TimeReference
    {
        Before,
        After
    }
}
