/*
 * Server command carrying one GameResultInfos; the field has no initializer, so it stays null
 * until assigned.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyGameEndCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private GameResultInfos _gameResultInfos;

		public GameResultInfos GameResultInfos
		{
			get
			{
				return _gameResultInfos;
			}

			set
			{
				_gameResultInfos = value;
			}
		}
	}
}
