/*
 * Matchmaking result, from Pve (0) to Unknown (5).
 */
namespace Assets.Scripts.NetworkClasses
{
	public enum MatchmakingOutcome
	{
		Pve,
		Pvp,
		PvpFallback,
		Cancel,
		Error,
		Unknown
    }
}
