using System;
using System.Collections.Generic;
using Assets.Scripts.Missions;
using Assets.Scripts.Mono.Menus.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	/// <summary>
	/// The missions panel: one line per current mission, with its progression and its collect button
	/// </summary>
	public class MissionsBody : RightBody
	{
		[SerializeField]
		private MissionLine _missionLinePrefab;
		[SerializeField]
		private RectTransform _missionLinesContainer;
		[SerializeField]
		private Button _backButton;

		private readonly List<MissionLine> _missionLines = new List<MissionLine>();

		public List<MissionLine> MissionLinesList
		{
			get { return _missionLines; }
		}

		public Button.ButtonClickedEvent BackButtonEvent
		{
			get { return _backButton.onClick; }
		}

		public void InstantiateMissionLines()
		{
			for (int i = 0; i < _missionLines.Count; i++)
			{
				Destroy(_missionLines[i].gameObject);
			}
			_missionLines.Clear();
			_backButton.onClick.RemoveAllListeners();

			for (int i = 0; i < Menu.MissionManager.MissionCount; i++)
			{
				MissionLine line = Instantiate(_missionLinePrefab);
				line.GetComponent<RectTransform>().SetParentAsRectOrigin(_missionLinesContainer);
				_missionLines.Add(line);
			}
		}

		public void FillMissionInfos()
		{
			bool[] collectedMissions = Menu.ClientProfileSession.CurrentCompletedMissions;
			int newMissionsCount = Menu.ClientProfileSession.NbOfNewMission;

			for (int i = 0; i < _missionLines.Count; i++)
			{
				Mission mission = Menu.MissionManager.GetMissionAtIndex(i);
				MissionLine line = _missionLines[i];
				RewardParameters reward = mission.MissionParameters.Reward;
				int goal = mission.MissionParameters.GoalValue;

				line.SetStrings(mission.ComputeMissionTitle(),
					string.Format("{0}/{1}", Math.Min(mission.CompletionCounter, goal), goal),
					mission.ComputeMissionDecription(),
					reward != null ? reward.Amount.ToString() : string.Empty,
					reward != null ? line.ComputeIconText(reward) : string.Empty);
				line.SetProgression(mission);

				bool collected = collectedMissions != null && i < collectedMissions.Length && collectedMissions[i];
				line.CollectButton.gameObject.SetActive(mission.IsComplete && !collected);
				line.DisplayNewIcon(i >= _missionLines.Count - newMissionsCount);
			}
		}

		public void SetBackButtonInteractable(bool on)
		{
			_backButton.interactable = on;
		}

		public override void Refresh()
		{
			FillMissionInfos();
		}
	}
}
