/*
 * Startup step that loads the default string table, clears the step message, disables multi-touch,
 * initializes globals, writes missing preferences and sound defaults, then reports completion.
 */
using Assets.Scripts.Localization;
using UnityEngine;

namespace Assets.Scripts.Mono {
	public class AppInitializer : GameFlowStep {
		private void OnEnable() {
			Strings.InitDefaultStringTable(Strings.CurrentLanguage);
			StepMessage(string.Empty);
			Input.multiTouchEnabled = false;

			Globals.OnApplicationInitialized();
			WriteDefaultPlayerPrefs ();
			SoundManager.Instance.SetInitalValues();
			NotifyStepComplete();
		}

		/// <summary>
		/// Keys are only written when absent, so existing player values are kept.
		/// </summary>
		private void WriteDefaultPlayerPrefs() {
			CheckPlayerPrefsKey("FirstAnonymousPurchase", 0);
			CheckPlayerPrefsKey("displayEliteRankPopup", 0);
			CheckPlayerPrefsKey("UseMiniCardsCollection", 0);
			CheckPlayerPrefsKey("HasAcceptedOptin", 0);
			
			PlayerPrefs.Save();
		}
		
		private void CheckPlayerPrefsKey(string key, int defaultVal) {
			if (!PlayerPrefs.HasKey(key)) {
				PlayerPrefs.SetInt(key, defaultVal);
			}
		}
	}
}
