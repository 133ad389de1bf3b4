/*
 * Server command reporting the active player, together with the id halves of the command it
 * answers and whether that command was valid.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyIdleServerCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private ActorType _activePlayer;

		/// <summary>
		/// Together with _sourceCommandHid, this mirrors GameCommand's Lid and Hid pair, so the
		/// source id rebuilds as (Hid &lt;&lt; 32) | Lid, as in GameCommand.Id.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private uint _sourceCommandLid;

		[fsProperty]
		[SerializeField]
		private uint _sourceCommandHid;

		/// <summary>
		/// Defaults to true, so only an invalid source needs to be set explicitly.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private bool _sourceCommandValid = true;

		public ActorType ActivePlayer
		{
			get
			{
				return _activePlayer;
			}

			set
			{
				_activePlayer = value;
			}
		}

		public uint SourceCommandLid
		{
			get
			{
				return _sourceCommandLid;
			}

			set
			{
				_sourceCommandLid = value;
			}
		}

		public uint SourceCommandHid
		{
			get
			{
				return _sourceCommandHid;
			}

			set
			{
				_sourceCommandHid = value;
			}
		}

		public bool SourceCommandValid
		{
			get
			{
				return _sourceCommandValid;
			}

			set
			{
				_sourceCommandValid = value;
			}
		}
	}
}
