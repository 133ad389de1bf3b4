/*
 * Exposes the click events of six inspector-assigned buttons so other code can subscribe to them.
 * It also lets callers select the first entry of an optional button group.
 */
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class SettingSelectorColumn : LeftColumn
	{
		#region INSPECTOR
		[SerializeField]
		private Button _settingsButton;
		[SerializeField]
		private Button _stayTunedButton;
		[SerializeField]
		private Button _notificationsButton;
		[SerializeField]
		private Button _surveyButton;
		[SerializeField]
		private Button _faqButton;
		[SerializeField]
		private Button _creditsButton;
		[SerializeField]
		private BasicMenuButtonGroup _buttonGroup;
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Each property returns the button's own onClick event, so listeners added through it go
		/// straight onto that button.
		/// </summary>
		public Button.ButtonClickedEvent SettingsButtonClickedEvent
		{
			get { return _settingsButton.onClick; }
		}

		public Button.ButtonClickedEvent StayTunedButtonClickedEvent
		{
			get { return _stayTunedButton.onClick; }
		}

		public Button.ButtonClickedEvent NotificationsButtonClickedEvent
		{
			get { return _notificationsButton.onClick; }
		}

		public Button.ButtonClickedEvent SurveyButtonClickedEvent
		{
			get { return _surveyButton.onClick; }
		}

		public Button.ButtonClickedEvent FaqButtonClickedEvent
		{
			get { return _faqButton.onClick; }
		}

		public Button.ButtonClickedEvent CreditsButtonClickedEvent
		{
			get { return _creditsButton.onClick; }
		}
		#endregion

		#region PUBLIC_METHODS
		public void SelectSettingsButton()
		{
			// The group is optional. Without one assigned, the call does nothing.
			if(_buttonGroup != null)
			{
				// Selection is by index 0, not by the _settingsButton reference, so the result
				// depends on the group's button order.
				_buttonGroup.SelectButton(0);
			}
		}
		#endregion
	}
}
