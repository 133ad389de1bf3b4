/*
 * Source of a move's step count, from Constant (0) to BoardLimit (3).
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum MoveStepType
    {
        Constant,
        PlayerAttribute,
        OpponentAttribute,
        BoardLimit,
    }
}
