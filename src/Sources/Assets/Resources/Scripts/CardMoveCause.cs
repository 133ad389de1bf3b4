/*
 * Cause of a card move, with Unspecified as 0 and the default.
 */
namespace Assets.Scripts
{
	public enum CardMoveCause
	{
		Unspecified,
		FuryUnleashed
	}
}
