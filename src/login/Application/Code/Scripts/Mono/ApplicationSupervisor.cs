/*
 * Persistent MonoBehaviour that registers itself globally and survives scene loads. It turns
 * Unity's per-frame update and pause callbacks into ApplicationUpdated, ApplicationPaused and
 * ApplicationResumed events. Pause callbacks that repeat the last status are dropped.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Mono {
	public class ApplicationSupervisor : MonoBehaviour {
	    /// <summary>
	    /// Starts at true, so a first callback with false raises ApplicationResumed while a first
	    /// callback with true is ignored.
	    /// </summary>
	    private bool _previousPauseStatus = true;

		public event EventHandler ApplicationPaused;
		public event EventHandler ApplicationResumed;
		public event EventHandler ApplicationUpdated;

		private void Awake () {
			Globals.RegisterApplicationSupervisor (this);
			DontDestroyOnLoad (this.gameObject);
		}
			
		void Update() {
			OnApplicationUpdated(null);
		}
		
		private void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus == _previousPauseStatus) {
                return;
            }

            _previousPauseStatus = pauseStatus;
         	
			OnApplicationPauseStatusChanged(pauseStatus);
		}

		private void PlayModeChangedHandler() {
		}
		
		private void OnApplicationPauseStatusChanged(bool pauseStatus) {
			if (pauseStatus) {
				OnApplicationPaused(null);
			} else {
				OnApplicationResumed(null);
			}
		}

		#region Operations
		/// <summary>
		/// Copying the delegate first keeps the null check and the call on the same handler list.
		/// </summary>
		private void OnApplicationPaused(EventArgs args) {
			EventHandler applicationPaused = ApplicationPaused;
			if (applicationPaused != null) {
				applicationPaused(this, args);
			}
		}

		private void OnApplicationResumed(EventArgs args) {
			EventHandler applicationResumed = ApplicationResumed;
			if (applicationResumed != null) {
				applicationResumed(this, args);
			}
		}

		private void OnApplicationUpdated(EventArgs args) {
			EventHandler applicationUpdated = ApplicationUpdated;
			if (applicationUpdated != null) {
				applicationUpdated(this, args);
			}
		}
		#endregion
	}
}
