/*
 * Card finish variant, with Regular as 0 and the default.
 */
namespace Assets.Scripts
{
	public enum CardAlternateRarity
	{
		Regular,
		Foil
	}
}
