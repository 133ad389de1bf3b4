/*
 * Persists across scene loads and, on non-mobile platforms only, reloads the Menu scene when the
 * app resumes after the session's expiration time has passed.
 */
using System;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts
{
	internal class OnResumeApplication : MonoBehaviour
	{
		/// <summary>
		/// A resume that arrives while this is still true skips the expiry check, and any such
		/// callback clears it.
		/// </summary>
		private bool _isApplicationStart = true;

		public void Start()
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		public void OnApplicationPause(bool isPause)
		{
			if (!Globals.IsRunningOnMobile())
			{
				if (!isPause && !_isApplicationStart)
				{
					bool isExpired = VallaraSession.MainInstance.Expiration < DateTime.Now;
					if (isExpired)
					{
						Application.LoadLevel("Menu");
					}
				}
				else
				{
					_isApplicationStart = false;
				}
			}
		}
	}
}
