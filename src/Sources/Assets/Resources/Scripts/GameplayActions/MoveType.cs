/*
 * Kinds of character move, from Advance (0) through Rotate (9), numbered in declaration order.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum MoveType
    {
        Advance,
        Retreat,
        RandomFreeSpace,
        NextToTheOtherCharacter,
        InFrontOfTheOtherCharacter,
        BehindTheOtherCharacter,
        CenterSpace,
        Push,
        Pull,
        Rotate,
    }
}
