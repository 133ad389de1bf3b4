/*
 * Server command syncing both players' time banks, stored as whole milliseconds and exposed as
 * float seconds.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class SynchronizeInfosCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _p1TimeBank;

		[fsProperty]
		[SerializeField]
		private int _p2TimeBank;

		public float P1TimeBank
		{
			get
			{
				return _p1TimeBank * 0.001f;
			}
			set
			{
				// The cast truncates toward zero: 12.3456 seconds becomes 12345 ms and reads back
				// as 12.345.
				_p1TimeBank = ((int)(value * 1000));
			}
		}

		public float P2TimeBank
		{
			get
			{
				return _p2TimeBank * 0.001f;
			}
			set
			{
				_p2TimeBank = ((int)(value * 1000));
			}
		}
	}
}
