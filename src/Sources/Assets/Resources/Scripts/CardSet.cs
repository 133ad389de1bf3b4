/*
 * Card sets; Any is 0, so an unset value reads as Any.
 */
namespace Assets.Scripts
{
	public enum CardSet
	{
		Any,
		Unreleased,
		Noobie,
		Hero,
		StarterPack
	}
}
