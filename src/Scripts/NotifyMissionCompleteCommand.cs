/*
 * Server command carrying the id of a completed mission as a single serialized int.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyMissionCompleteCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _missionId;

		public int MissionId
		{
			get
			{
				return _missionId;
			}

			set
			{
				_missionId = value;
			}
		}
	}
}
