/*
 * Column for choosing a play mode, with arcade, quick fight, quest and tutorial buttons, a rank
 * widget, and quest and season countdown texts. When a client profile session exists, Show reads
 * it to start the quest countdown or show the next-quest text, and to rebuild the rank widget;
 * Update then counts the quest time down each frame. Other code listens to the exposed onClick
 * events and calls the glow and enable methods to guide the player.
 */
using System;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public class PlayModeSelectorColumn : LeftColumn
	{

		#region UnityEditor variables
		//BUTTONS	
		[SerializeField] private Button _arcadeButton;
		[SerializeField] private Button _quickFightButton;
		[SerializeField] private Button _questButton;
		[SerializeField] private Button _tutorialButton;
		[SerializeField] private BasicMenuButtonGroup _buttonsGroup;
		//TIMER
		[SerializeField] private TextMeshProUGUI _questTimerText;
		[SerializeField] private TextMeshProUGUI _seasonEndText;
		//RANK WIDGET
		[SerializeField] private RankWidget _rankWidgetPrefab;
		[SerializeField] private RectTransform _rankWidgetHelper;

		//GLOW
		[SerializeField] private GameObject _arcadeButtonGlow;
		[SerializeField] private GameObject _quickFightButtonGlow;
		[SerializeField] private GameObject _questButtonGlow;

		#endregion

		#region C# Variables
		private RankWidget _rankWidget;
		private TimeSpan _questTimeSpan;

		/// <summary>
		/// Set in Show; while it is true, the per-frame countdown is skipped so the next-quest text
		/// stays.
		/// </summary>
		private bool _isDailyQuesCompleted;
		#endregion


		public Button ArcadeButton
		{
			get { return _arcadeButton; }
		}

		public Button.ButtonClickedEvent ArcadeButtonClickedEvent
		{
			get { return _arcadeButton.onClick; }
		}

		public Button.ButtonClickedEvent QuickFightButtonClickedEvent
		{
			get { return _quickFightButton.onClick; }
		}

		public Button.ButtonClickedEvent QuestButtonClickedEvent
		{
			get { return _questButton.onClick; }
		}

		public Button.ButtonClickedEvent TutorialButtonClickedEvent
		{
			get { return _tutorialButton.onClick; }
		}

		#region Unity callbacks
		private void Awake()
		{
			// Stays empty until SetSeasonEnd is given a date in the future.
			_seasonEndText.text = string.Empty;
		}

		public void Update()
		{
			DisplayQuestButtonTimer();
		}


		#endregion

		public override void Show()
		{
			base.Show();
			if (Menu.ClientProfileSession != null)
			{
				SetQuestTimer();

				_isDailyQuesCompleted = Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted;
				if (_isDailyQuesCompleted)
				{
					_questTimerText.text = Strings.Get(StringID.PLAY_QUEST_DESC_NEXT_QUEST);
				}
				
				// The widget is destroyed and rebuilt on every Show so it reflects the current
				// rank, stars and position.
				if (_rankWidget != null)
				{
					Destroy(_rankWidget.gameObject);
				}
				_rankWidget = Instantiate(_rankWidgetPrefab);
				_rankWidget.GetComponent<RectTransform>().SetParentAsRectOrigin(_rankWidgetHelper);
				_rankWidget.InitWithStars(Menu.ClientProfileSession.Rank, Menu.ClientProfileSession.Stars, Menu.ClientProfileSession.Position);
			}
			else
			{
				// Without a session the countdown starts at zero, so Update leaves the timer text
				// unchanged.
				_questTimeSpan = new TimeSpan(0,0,0);
			}
			_buttonsGroup.UnSelectButton();
		}

		public void UnselectAllButtons()
		{
			_buttonsGroup.UnSelectButton();
		}

		/// <summary>
		/// Subtracts the frame time and shows hours, minutes and seconds. Once the span reaches
		/// zero or below, it is held at zero and the text is no longer updated. TimeSpan.Hours is
		/// the 0 to 23 hour part, so 1 h 2 min 3.5 s shows as 01:02:03, and a span of 25 hours
		/// shows 01 hours.
		/// </summary>
		private void DisplayQuestButtonTimer()
		{
			if (_isDailyQuesCompleted)
				return;

			if (_questTimeSpan.TotalMilliseconds <= 0)
			{
				_questTimeSpan = TimeSpan.Zero;
			}
			else
			{
				_questTimeSpan -= TimeSpan.FromSeconds(Time.deltaTime);
				_questTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", _questTimeSpan.Hours,
								 _questTimeSpan.Minutes,
								 _questTimeSpan.Seconds);
			}

		}

		private void SetQuestTimer()
		{
			_questTimeSpan = Menu.ClientProfileSession.Profile.TimeUntilTheEndOfQuestDay;
		}

		public void DisableAllButtonsButPractice()
		{
			EnableAllButtons(false);
			_arcadeButton.interactable = true;
			_arcadeButtonGlow.SetActive(true);
		}

		/// <summary>
		/// Changes no glow; DisableAllButtonsButPractice turns the arcade glow on itself.
		/// </summary>
		public void EnableAllButtons(bool on)
		{
			_arcadeButton.interactable = on;
			_questButton.interactable = on;
			_quickFightButton.interactable = on;
			_tutorialButton.interactable = on;
		}

		public void ActivateQuestButtonGlow(bool on)
		{
			_questButtonGlow.SetActive(on);
		}

		public void ActivateQuickFightButtonGlow(bool on)
		{
			_quickFightButtonGlow.SetActive(on);
		}

		public void SetSeasonEnd(DateTime seasonEndDate)
		{
			DateTime currentUTCTime = DateTime.UtcNow;
			TimeSpan seasonEndCountdown = seasonEndDate - currentUTCTime;
			// Only a future end date updates the text; a past date leaves it as it was. Example: 3
			// days, 5 hours and 20 minutes left fill the string with 3 and 5.
			if (seasonEndDate > currentUTCTime)
			{
				_seasonEndText.text = Strings.GetFormat(StringID.PVP_SCREEN_SEASONENDSIN, seasonEndCountdown.Days.ToString(), seasonEndCountdown.Hours.ToString());
			}
		}
	}
}
