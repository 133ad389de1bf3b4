/*
 * The two zones a card can be in, Hand (0) or Board (1).
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum CardZoneType
    {
        Hand,
        Board,
    }
}
