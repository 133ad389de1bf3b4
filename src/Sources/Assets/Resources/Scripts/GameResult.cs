/*
 * Game result: Win (0), Lose (1) or NeverPlayed (2).
 */
namespace Assets.Scripts
{
	public enum GameResult
	{
		Win,
		Lose,
		NeverPlayed
	}
}
