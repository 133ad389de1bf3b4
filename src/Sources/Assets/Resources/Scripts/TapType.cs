/*
 * Tap kinds, where Anywhere (0) is the only named member.
 */
namespace Assets.Scripts
{
	public enum TapType
	{
		Anywhere
	}
}
