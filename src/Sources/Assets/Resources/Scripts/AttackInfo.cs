/*
 * Two markers, one for the start and one for the end of a hit sequence.
 */
namespace Assets.Scripts
{
	public enum AttackInfo
	{
		HitSequenceStarted,
		HitSequenceEnded
	}
}
