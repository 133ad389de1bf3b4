/*
 * Whose side something refers to: Player, Opponent or Any.
 */
namespace Assets.Scripts
{
	public enum PlayerType
	{
		Player,
		Opponent,
		Any
	}
}
