/*
 * Result of checking a deck. Valid is 0, so a default value reads as valid, and each of the other
 * eight members names one failure.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum DeckValidity
    {
        Valid,
        UnknownCard,
        UnknownDeckClass,
        NotUsableByThisClass,
        TooMuchOfTheSameLegendary,
        TooMuchOfTheSameCard,
        TooMuchCards,
        NotEnoughCards,
        NotEnoughInCardsCollection,
    }
}
