using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	/// <summary>
	/// Settings of the mobile notifications: one switch per kind of notification
	/// </summary>
	public class NotificationsBody : RightBody
	{
		private const string DailyQuestKey = "HasAcceptedDailyQuest";
		private const string FriendRequestKey = "HasAcceptedFriendRequest";
		private const string NewsKey = "HasAcceptedNewsAndAnnouncement";
		private const string OtherKey = "HasAcceptedOther";
		private const string SeasonResetKey = "HasAcceptedSeasonReset";

		[SerializeField]
		private SwitchButton _dailyQuestSwitch;
		[SerializeField]
		private SwitchButton _friendRequestSwitch;
		[SerializeField]
		private SwitchButton _newsSwitch;
		[SerializeField]
		private SwitchButton _otherSwitch;
		[SerializeField]
		private SwitchButton _seasonResetSwitch;

		private NotificationConfig _notificationConfig;

		private void Awake()
		{
			_dailyQuestSwitch.OnStateChanged.AddListener(() => SwitchChangedHandler(DailyQuestKey, _dailyQuestSwitch));
			_friendRequestSwitch.OnStateChanged.AddListener(() => SwitchChangedHandler(FriendRequestKey, _friendRequestSwitch));
			_newsSwitch.OnStateChanged.AddListener(() => SwitchChangedHandler(NewsKey, _newsSwitch));
			_otherSwitch.OnStateChanged.AddListener(() => SwitchChangedHandler(OtherKey, _otherSwitch));
			_seasonResetSwitch.OnStateChanged.AddListener(() => SwitchChangedHandler(SeasonResetKey, _seasonResetSwitch));
		}

		public void SetNotificationConfig(NotificationConfig notificationConfig)
		{
			_notificationConfig = notificationConfig;
		}

		public override void Show()
		{
			base.Show();
			Refresh();
		}

		public override void Refresh()
		{
			if (_notificationConfig == null)
			{
				return;
			}

			_dailyQuestSwitch.IsOn = _notificationConfig.HasAcceptedNotification(DailyQuestKey);
			_friendRequestSwitch.IsOn = _notificationConfig.HasAcceptedNotification(FriendRequestKey);
			_newsSwitch.IsOn = _notificationConfig.HasAcceptedNotification(NewsKey);
			_otherSwitch.IsOn = _notificationConfig.HasAcceptedNotification(OtherKey);
			_seasonResetSwitch.IsOn = _notificationConfig.HasAcceptedNotification(SeasonResetKey);
		}

		private void SwitchChangedHandler(string notificationType, SwitchButton switchButton)
		{
			SoundManager.Instance.PlaySound(GameSound.UIMainButton);
			if (_notificationConfig != null)
			{
				_notificationConfig.SetMobileNotificationAcceptance(notificationType, switchButton.IsOn);
			}
		}
	}
}
