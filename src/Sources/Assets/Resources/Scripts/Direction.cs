/*
 * Horizontal direction, Left (0) or Right (1).
 */
namespace Assets.Scripts
{
	public enum Direction
	{
		Left,
		Right
	}
}
