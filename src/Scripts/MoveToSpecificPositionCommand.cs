/*
 * Server command moving to an integer position, with two flags that mark the move as a pushback or
 * a teleport. Both flags default to false, so a plain move needs only Position set.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class MoveToSpecificPositionCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _position;

		[fsProperty]
		[SerializeField]
		private bool _isAPushback;

		[fsProperty]
		[SerializeField]
		private bool _isTeleport;

		public int Position
		{
			set
			{
				_position = value;
			}

			get
			{
				return _position;
			}
		}

		public bool IsAPushback
		{
			set
			{
				_isAPushback = value;
			}

			get
			{
				return _isAPushback;
			}
		}

		public bool IsTeleport
		{
			set
			{
				_isTeleport = value;
			}

			get
			{
				return _isTeleport;
			}
		}
	}
}
