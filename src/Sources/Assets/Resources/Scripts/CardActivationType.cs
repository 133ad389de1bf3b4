/*
 * How a card is activated: none, by durability, or by paying.
 */
namespace Assets.Scripts
{
	public enum CardActivationType
	{
		None,
		Durability,
		Pay
	}
}
