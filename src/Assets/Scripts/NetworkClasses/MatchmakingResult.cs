/*
 * Outcome of matchmaking: the participant ids, the opponent's details, the arena and the storage
 * key, plus tracking data. The tracking data has a private setter, so it is set only by the
 * constructor. MatchmakingTrackingData records the opponent's ranking figures, VIP flags and both
 * sides' prior results.
 */
using System;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    [System.Serializable]
    public class MatchmakingResult
    {
        public MatchmakingResult(MatchmakingTrackingData trackingInfo)
        {
            TrackingInfo = trackingInfo;
        }

        public string PlayerIdA;
        public string PlayerIdB;
        public string RefereeId;

        public string OpponentName;
        public Guid OpponentDeckId;
        public string OpponentType;
        public CharacterClassType OpponentClassType;
        public EArena Arena;
        public string StorageKey;

        public MatchmakingTrackingData TrackingInfo { get; private set; }
    }

    [System.Serializable]
    public class MatchmakingTrackingData
    {
        public int OpponentElo;
        public int OpponentRank;
        public int OpponentPosition;

        public bool OwnerWasVip;
        public bool OpponentWasWip;
        public GameResult OwnerPriorResult;
        public GameResult OpponentPriorResult;
    }
}
