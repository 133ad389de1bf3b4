using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    /// <summary>
    /// Energy action kinds: a temporary gain or an unlock.
    /// </summary>
    public enum EnergyActionType
    {
        TemporaryGain,
        Unlock,
    }
}
