/*
 * Why a game was lost: Death, Concede or Disconnection.
 */
namespace Assets.Scripts
{
	public enum GameLostCause
	{
		Death,
		Concede,
		Disconnection
	}
}
