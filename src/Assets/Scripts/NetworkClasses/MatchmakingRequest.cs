/*
 * Request sent for matchmaking: token, game mode, username, deck id and both classes.
 * MatchmakingOpponentType holds the two opponent-type strings.
 */
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    [System.Serializable]
    public class MatchmakingRequest
    {
        public string token;
        public GameMode gameMode;
        public string username;
        public string deckId;
        public CharacterClassType playerClass;
        public CharacterClassType opponentClass;
    }

    public class MatchmakingOpponentType
    {
        public const string PLAYER = "player";
        public const string BOT = "bot";
    }
}
