/*
 * Keeps one lazily built NodeSession in a static field. Default creates it when missing,
 * ResetDefault replaces it and DestroyDefaultSession drops it. GetByGIuid returns it only for 0,
 * otherwise null.
 */
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class NodeSessionManager
	{
		private static NodeSession _defaultSession;

		public static NodeSession Default
		{
			get
			{
				if (_defaultSession == null)
					ResetDefault();
				return _defaultSession;
			}
		}

		public static void ResetDefault()
		{
			_defaultSession = new NodeSession();
		}

		public static void DestroyDefaultSession()
		{
			_defaultSession = null;
		}

		public static NodeSession GetByGIuid(int giuid)
		{
			NodeSession session = null;

			if (giuid == 0)
				session = Default;

			return session;
		}
	}
}
