/*
 * Matchmaking outcome payloads in a small hierarchy: the abstract base holds fields every outcome
 * shares, a solo success adds the player's standing, a PvP success extends the solo one with the
 * paired player's matching fields, and an error outcome adds PbId.
 */
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    public abstract class BaseMatchmakingOutcomeData : CustomTrackingEventDataCommon
    {
        public string Region;
        public string TicketId;
        public string ProfileId;
        public GameMode RequestedGameMode;
        public int Duration;
        public MatchmakingOutcome Outcome;
        public string ConnectionType;
    }

    public class SoloSucessMatchmakingOutcomeData : BaseMatchmakingOutcomeData
    {
        public int PlayerElo;
        public int PlayerRank;
        public bool PlayerVIPStatus;
        public GameResult PlayerPriorResult;
    }

    /// <summary>
    /// Inherits the Player* fields, so one record describes both sides of the pairing.
    /// </summary>
    public class PvpSucessMatchmakingOutcomeData : SoloSucessMatchmakingOutcomeData
    {
        public int PairedElo;
        public int PairedRank;
        public bool PairedVIPStatus;
        public GameResult PairedPriorResult;
    }

    public class ErrorMatchmakingOutcomeData : BaseMatchmakingOutcomeData
    {
        public int PbId;
    }
}
