/*
 * Reward kinds, from Card (0) through Fury (8).
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum RewardType
    {
        Card,
        FoilCard,
        SeasonResetCard,
        GoldCoin,
        MoonSlime,
        Medal,
        CardPack,
        Costume,
        Fury
    }
}
