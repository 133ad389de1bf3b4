/*
 * Builds three tutorial mission modules and turns a fight button click on any of them into
 * TutorialLaunchedEvent with that mission's number, 1 to 3.
 */
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	//Unity Events cannot serialize delegates, they have to be defined as a UnityEvent: Which is exactly what this class does.
	public class TutorialMissionLaunchedEvent : UnityEvent<int> { }

	public class TutorialBody : RightBody
	{
		[SerializeField]
		private TutorialModule _modulePrefab;
		[SerializeField]
		private RectTransform _tutorialGrid;

		public TutorialMissionLaunchedEvent TutorialLaunchedEvent
		{
			get;
			private set;
		}

		#region Unity callbacks

		private void Awake()
		{
			for (int i = 0; i < 3; i++)
			{
				// A fresh copy per iteration: a lambda capturing i itself would see its final
				// value, so every button would report 4.
				var missionIdx = i + 1;
				var module = Instantiate(_modulePrefab);
				module.transform.SetParentAsOrigin(_tutorialGrid);
				module.Init(missionIdx);
				module.FightButtonClickedEvent.AddListener(() => FightButtonPressedHandler(missionIdx));
			}

			TutorialLaunchedEvent = new TutorialMissionLaunchedEvent();
		}

		#endregion

		private void FightButtonPressedHandler(int missionIdx)
		{
			TutorialLaunchedEvent.Invoke(missionIdx);
		}
	}
}
