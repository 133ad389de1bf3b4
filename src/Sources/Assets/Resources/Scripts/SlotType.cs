/*
 * Equipment slots, from Weapon (0) to Any (3).
 */
namespace Assets.Scripts
{
	public enum SlotType
	{
        Weapon,
		Stance,
		Item,
		Any
	}
}
