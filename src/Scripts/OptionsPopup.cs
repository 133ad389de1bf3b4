/*
 * Settings popup with music and sound-effect toggle buttons whose labels name the action a press
 * will take: a muted channel shows the ON string. Each toggle updates SoundManager, then refreshes
 * its label from the new state and plays a click. Closing the popup through Revoke plays a resume
 * sound and switches the sound context to GameResumed, and InitCanvas centres the child canvas at
 * a given size.
 */
using Assets.Scripts.Mono.Menus.Popups;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using Assets.Scripts.Localization;


namespace Assets.Scripts.Mono.Common {
	public class OptionsPopup : BasicPopup {

        public Button MusicButton;
        public Button SfxButton;
        public Button LeaveActionButton;

		protected override void Awake()
		{
			base.Awake();

			// Init button actions
			MusicButton.onClick.AddListener(ToggleMusic);
			// Only the music and sound-effect buttons get listeners here.
			SfxButton.onClick.AddListener(ToggleSfx);
		}

        // Init buttons texts
        public void InitTextes()
	    {
            // Init button texts
            MusicButton.GetComponentInChildren<TextMeshProUGUI>().text = SoundManager.Instance.IsMusicMuted ? Strings.Get(StringID.SETTINGS_BTN_MUSIC_ON) : Strings.Get(StringID.SETTINGS_BTN_MUSIC_OFF);
            SfxButton.GetComponentInChildren<TextMeshProUGUI>().text = SoundManager.Instance.IsSfxMuted ? Strings.Get(StringID.SETTINGS_BTN_SOUNDFX_ON) : Strings.Get(StringID.SETTINGS_BTN_SOUNDFX_OFF);
        }

	    //--------------------------------
	    // Actions on buttons
	    //--------------------------------

        private void ToggleMusic()
        {
            SoundManager.Instance.ToggleMusic();
            // The label is read after the toggle, so it reflects the new muted state.
            MusicButton.GetComponentInChildren<TextMeshProUGUI>().text = SoundManager.Instance.IsMusicMuted ? Strings.Get(StringID.SETTINGS_BTN_MUSIC_ON) : Strings.Get(StringID.SETTINGS_BTN_MUSIC_OFF);

            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
        }

        private void ToggleSfx()
        {
            SoundManager.Instance.ToggleSfx();
            SfxButton.GetComponentInChildren<TextMeshProUGUI>().text = SoundManager.Instance.IsSfxMuted ? Strings.Get(StringID.SETTINGS_BTN_SOUNDFX_ON) : Strings.Get(StringID.SETTINGS_BTN_SOUNDFX_OFF);

            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
        }

        public override void Revoke()
        {
            base.Revoke();
            SoundManager.Instance.PlaySound(GameSound.GameSessionGameResumed);
            // Closing the popup also counts as resuming the game for the sound context.
            SoundManager.Instance.SetContextState(ContextState.GameResumed);
        }

        // Position to the center and resize background
        public void InitCanvas(float width, float height)
		{

			Canvas _canvas = GetComponentInChildren<Canvas>();
			// If there is no child canvas, the call does nothing.
			if (_canvas != null)
			{
				RectTransform canvasTrans = _canvas.GetComponent<RectTransform>();
                canvasTrans.sizeDelta = new Vector2(width, height);

				// With both anchors at the centre and anchoredPosition zero, the canvas sits at
				// its parent's centre, and sizeDelta becomes its actual width and height.
				canvasTrans.anchorMin = new Vector2(0.5f, 0.5f);
				canvasTrans.anchorMax = canvasTrans.anchorMin;
				canvasTrans.anchoredPosition = Vector2.zero;
			}
		}
	    
	}
}
