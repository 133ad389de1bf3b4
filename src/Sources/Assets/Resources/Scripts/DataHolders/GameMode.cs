/*
 * Game modes; Unknown is 0, so an unset value reads as Unknown.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum GameMode
    {
        Unknown,
        Tutorial,
        RankedFight,
        UnrankedFight,
        BasicPractice,
        RandomPractice,
        DailyQuest,
        FriendDuel,
    }
}
