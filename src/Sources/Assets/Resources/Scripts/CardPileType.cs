/*
 * The four card piles, from DrawPile (0) to Hand (3).
 */
namespace Assets.Scripts
{
	public enum CardPileType
	{
		DrawPile,
		WoundPile,
		TrashPile,
		Hand
	}
}
