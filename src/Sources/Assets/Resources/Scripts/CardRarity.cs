/*
 * Card rarity from Free (0) up to Legendary (4), with Any last at 5.
 */
namespace Assets.Scripts
{
	public enum CardRarity
	{
		Free,
		Common,
		Rare,
		SuperRare,
		Legendary,
		Any
	}
}
