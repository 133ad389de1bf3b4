/*
 * When a stat modifier ends, from CardLeaveBoard (0) to EndOfTurn (5).
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum StatModifierEndCondition
    {
        CardLeaveBoard,
        ModifiedCardLeaveBoard,
        EndOfTheNextAttack,
        BeginningOfNextTurn,
        CardOfGivenTypeIsPlayed,
        EndOfTurn
    }
}
