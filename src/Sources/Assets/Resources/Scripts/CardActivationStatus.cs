/*
 * Result of checking whether a card can be activated; Activable is 0, so a default value reads as
 * activable.
 */
namespace Assets.Scripts
{
	public enum CardActivationStatus
	{
		Activable,
		DoesNotHaveActivationType,
		OutOfRange,
		NotEnoughEnergy,
		AlreadyUsedThisTurn,
		Heavy,
		EmptyFading,
		EmptyDurability,
		FaceDown,
		Frozen,
        UnmatchedConditions,
        WillFumble,
	}
}
