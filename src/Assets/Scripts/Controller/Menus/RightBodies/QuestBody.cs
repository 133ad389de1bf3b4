/*
 * Shows five daily quest modules in a grid, scrolled so the current day's module is in view, and
 * counts down the time left in the current quest day on that module. OnEnable reads the profile
 * from Menu.ClientProfileSession, rebuilds the modules and caches the active module's fight
 * button, and Update then ticks the timer every frame. GetActiveQuest picks the module whose index
 * equals the number of completed quest days, and returns null once all five are done.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class QuestBody : RightBody
	{
		[SerializeField]
		private QuestModule _questModulePrefab;
		[SerializeField]
		private RectTransform _questModuleGrid;
		private TimeSpan _questTimeSpan;
		private Button _fightButton;
		private List<QuestModule> _questModuleList = new List<QuestModule>(5);
		private bool _isDailyQuesCompleted;
		private float _questModuleHeight;

		private void Awake()
		{
			// Height of one grid row, cell height plus vertical spacing; OnEnable multiplies it by
			// the completed day count.
			_questModuleHeight = _questModuleGrid.GetComponent<GridLayoutGroup>().cellSize.y + _questModuleGrid.GetComponent<GridLayoutGroup>().spacing.y;
		}

		private void Start()
		{
			Menu.QuestManager.InitQuestListFromProfile();
		}

		private void OnEnable()
		{
			if (Menu.ClientProfileSession != null)
			{
				// Worked example: cells 100 high with 10 spacing and 2 completed days give y =
				// 220, which moves the grid up by two rows.
				_questModuleGrid.anchoredPosition = new Vector2(0f, _questModuleHeight * Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays);
				SetQuestTimer();
				_isDailyQuesCompleted = Menu.ClientProfileSession.Profile.IsCurrentQuestDayCompleted;
				InitializeQuestModules();
			}
			else
			{
				// With no session the timer is zero, so DisplayTimer only clamps it and writes no
				// text.
				_questTimeSpan = new TimeSpan(0, 0, 0);
			}
		}

		private void Update()
		{
			DisplayTimer();
		}

		private void InitializeQuestModules()
		{
			foreach (var elem in _questModuleList)
			{
				// Modules from an earlier enable are destroyed first, so repeated OnEnable calls
				// don't stack copies in the grid.
				Destroy(elem.gameObject);
			}
			_questModuleList.Clear();

			for (var idx = 0; idx < 5; idx++)
			{
				var module = Instantiate(_questModulePrefab);
				_questModuleList.Add(module);
				module.GetComponent<RectTransform>().SetParentAsRectOrigin(_questModuleGrid);
				module.Initialize(idx);
			}
			var activeQuest = GetActiveQuest();
			if (activeQuest != null)
			{
				_fightButton = activeQuest.FightButton;
			}
		}

		private void DisplayTimer()
		{
			if (_isDailyQuesCompleted)
			{
				return;
			}

			if (_questTimeSpan.TotalMilliseconds <= 0)
			{
				_questTimeSpan = TimeSpan.Zero;
			}
			else
			{
				_questTimeSpan -= TimeSpan.FromSeconds(Time.deltaTime);
				_questModuleList[Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays].SetTimerText(string.Format("{0:D2}:{1:D2}:{2:D2}", _questTimeSpan.Hours, _questTimeSpan.Minutes, _questTimeSpan.Seconds));
			}
		}

		public Button.ButtonClickedEvent QuestFightButton
		{
			get { return _fightButton.onClick; }
		}

		private QuestModule GetActiveQuest()
		{
			if (Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays == 5)
			{
				return null;
			}
			return _questModuleList[Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays];
		}

		public void ActivateFightButtonGlow(bool on)
		{
			var activeQuest = GetActiveQuest();
			if (activeQuest != null)
			{
				activeQuest.ActivateFightButtonGlow(on);
			}
		}

		private void SetQuestTimer()
		{
		    _questTimeSpan = Menu.ClientProfileSession.Profile.TimeUntilTheEndOfQuestDay;
		}
	}
}
