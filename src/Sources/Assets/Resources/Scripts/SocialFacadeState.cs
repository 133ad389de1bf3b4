/*
 * Lifecycle states, Uninitialized (0), then Ready, then Disposed.
 */
namespace Assets.Scripts
{
	internal enum SocialFacadeState
	{
		Uninitialized,
		Ready,
		Disposed
	}
}
