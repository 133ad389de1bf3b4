/*
 * Card operations that have happened, such as a consumed burn effect or a triggered trap.
 */
namespace Assets.Scripts
{
	public enum CardOperation
	{
		BurnEffectHasBeenConsumed,
		EffectHasBeenTriggered,
		TrapHasBeenTriggered
	}
}
