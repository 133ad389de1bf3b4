/*
 * Adds an overridable Refresh, empty by default, to UIBase for menu parts.
 */
using Assets.Scripts.Mono.Common;

namespace Assets.Scripts.Mono.Menus
{
	public abstract class MenuPartBase : UIBase
	{
		#region PUBLIC_METHODS
		public virtual void Refresh()
		{
		}
		#endregion
	}
}
