/*
 * Server command naming a card by both a session id and a database id, with a foil flag. All three
 * are plain serialized fields with pass-through properties, and Validate rejects the command as it
 * does every ServerGameCommand.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class GainKnowledgeCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _sessionId;

		[fsProperty]
		[SerializeField]
		private int _databaseId;

		[fsProperty]
		[SerializeField]
		private bool _isFoil;

		public int SessionId
		{
			get
			{
				return _sessionId;
			}
			set
			{
				_sessionId = value;
			}
		}

		public int DatabaseId
		{
			set
			{
				_databaseId = value;
			}

			get
			{
				return _databaseId;
			}
		}

		public bool IsFoil
		{
			set
			{
				_isFoil = value;
			}

			get
			{
				return _isFoil;
			}
		}
	}
}
