/*
 * Static registry of NetworkPrefab instances keyed by id, mirroring the gateway registry. Id 0 is
 * the default set by the first NetworkPrefab to wake, and any other id gets a clone of that
 * default, created on first lookup and cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class NetworkPrefabManager
	{
		private static object _cs = new object();

		private static NetworkPrefab _defaultPrefab;

		private static Dictionary<int, NetworkPrefab> _otherPrefabs;

		public static NetworkPrefab Default
		{
			get
			{
				return _defaultPrefab;
			}
		}

		private static NetworkPrefab SpawnPrefab()
		{
			return Object.Instantiate(_defaultPrefab);
		}

		public static void SetDefault(NetworkPrefab prefab)
		{
			// The first caller wins; later calls are ignored until DisposeById(0) clears the
			// default.
			if (_defaultPrefab != null) return;

			_defaultPrefab = prefab;
		}

		public static void DisposeById(int id)
		{
			// Clearing the default lets a later SetDefault register a new one.
			if (id == 0)
			{
				_defaultPrefab.Dispose();
				_defaultPrefab = null;
			}
			else
			{
				if (_otherPrefabs == null)
				{
					return;
				}

				NetworkPrefab gateway;
				if (_otherPrefabs.TryGetValue(id, out gateway))
				{
					gateway.Dispose();
					_otherPrefabs.Remove(id);
				}
			}
		}

		public static NetworkPrefab GetByGIuid(int giuid)
		{
			NetworkPrefab prefab;

			lock (_cs)
			{
				if (_otherPrefabs == null)
				{
					_otherPrefabs = new Dictionary<int, NetworkPrefab>();
				}

				if (giuid == 0)
				{
					prefab = Default;
				}
				else if (!_otherPrefabs.TryGetValue(giuid, out prefab))
				{
					// Cloning requires the default to be set already.
					prefab = SpawnPrefab();
					_otherPrefabs.Add(giuid, prefab);
				}
			}

			return prefab;
		}
	}
}
