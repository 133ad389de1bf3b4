/*
 * Error attached to a game result, with None as 0 and the default.
 */
namespace Assets.Scripts
{
	public enum GameResultError
	{
		None,
		NoConnection,
		LoadProfileError,
		StoreProfileError,
		UnknownGameMode,
		SessionIsOver
	}
}
