/*
 * Whether a deck is basic or custom, with Basic as 0.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum DeckType
    {
        Basic,
        Custom
    }
}
