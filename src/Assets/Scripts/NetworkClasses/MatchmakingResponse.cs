/*
 * Server envelope holding an error code, a message and the matchmaking result.
 */
namespace Assets.Scripts.NetworkClasses
{
    [System.Serializable]
    public class MatchmakingResponse
    {
        public int ErrorCode;
        public string ErrorMessage;
        public MatchmakingResult Data;
    }
}
