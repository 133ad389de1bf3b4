/*
 * Server command that wraps a single GameplayAction; the action is held in the serialized field
 * and has no initializer.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class ExecuteGameActionCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private GameplayAction _action;

		public GameplayAction Action
		{
			get
			{
				return _action;
			}
			set
			{
				_action = value;
			}
		}
	}
}
