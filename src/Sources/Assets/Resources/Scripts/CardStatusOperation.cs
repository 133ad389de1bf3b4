/*
 * Whether a card status is added or removed.
 */
namespace Assets.Scripts
{
	public enum CardStatusOperation
	{
		Add,
		Remove
	}
}
