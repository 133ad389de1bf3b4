/*
 * Server command with two independent int durations, TurnDuration and DisplayedTurnDuration.
 * Nothing here links them, so each must be set on its own, and the class fixes no unit.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyTimerDataCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _turnDuration;

		[fsProperty]
		[SerializeField]
		private int _displayedTurnDuration;

		public int TurnDuration
		{
			get
			{
				return _turnDuration;
			}
			set
			{
				_turnDuration = value;
			}
		}

		public int DisplayedTurnDuration
		{
			get
			{
				return _displayedTurnDuration;
			}
			set
			{
				_displayedTurnDuration = value;
			}
		}
	}
}
