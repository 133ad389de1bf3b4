/*
 * Game stages, with None as 0 and the default.
 */
namespace Assets.Scripts
{
	public enum GameState
	{
		None,
		WaitingForMulligan,
		GameStarted,
		WaitingForPlayersToBeReady,
		Finished
	}
}
