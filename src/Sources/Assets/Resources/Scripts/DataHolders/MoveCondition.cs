/*
 * Move conditions, with Any as 0. The other seven share names with CharacterMovement flags but are
 * sequential values, not bits: Advance here is 1, while the flag is 0x4.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum MoveCondition
    {
        Any,
        Advance,
        Retreat,
        MoveOver,
        EndMoveOnBoardLimit,
        EndMoveNextToOtherPlayer,
        EndMoveInFrontOfOtherPlayer,
        EndMoveBehindOtherPlayer,
    }
}
