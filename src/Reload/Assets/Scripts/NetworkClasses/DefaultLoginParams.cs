/*
 * Carries one FullSerializer-serialized flag, rememberMe, for default login.
 */
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
	internal class DefaultLoginParams
	{
		[fsProperty]
		public bool rememberMe;
	}
}
