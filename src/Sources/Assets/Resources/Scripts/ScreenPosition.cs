/*
 * Screen anchor positions, from TopLeft (0) to MiddleLeft (6).
 */
namespace Assets.Scripts
{
	public enum ScreenPosition
	{
		TopLeft,
		TopCenter,
		TopRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
		MiddleLeft
	}
}
