/*
 * Card categories, from Weapon (0) to Any (4).
 */
namespace Assets.Scripts
{
	public enum CardType
	{
		Weapon,
		Stance,
		Item,
		Colorless,
		Any
	}
}
