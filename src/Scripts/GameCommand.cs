/*
 * Base class for the commands in this set. It holds the serialized routing data (sender, receiver,
 * target) and a 64-bit identifier split into two 32-bit halves. It also provides the hooks
 * subclasses override, Validate and IsForwardableCommand. DetermineActualTargetPlayer turns the
 * relative target, Player or Opponent, into a concrete actor once the sender is known, and Clone
 * returns a copy.
 */
using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class GameCommand : ICloneable
	{
		[fsProperty]
		[SerializeField]
		protected uint _lid;

		[fsProperty]
		[SerializeField]
		protected uint _hid;

		[fsProperty]
		[SerializeField]
		protected ActorType _sender;

		[fsProperty]
		[SerializeField]
		protected ActorType _receiver;

		[fsProperty]
		[SerializeField]
		protected PlayerType _targetPlayerType;

		[fsProperty]
		[SerializeField]
		protected ActorType _actualTargetPlayer;

		public uint Lid
		{
			get
			{
				return _lid;
			}
			set
			{
				_lid = value;
			}
		}

		public uint Hid
		{
			get
			{
				return _hid;
			}
			set
			{
				_hid = value;
			}
		}

		/// <summary>
		/// Hid fills the upper 32 bits and Lid the lower 32 bits; Hid 1 with Lid 5 gives
		/// 4294967301.
		/// </summary>
		public ulong Id
		{
			get
			{
				return (ulong)_hid << 32 | _lid;
			}
		}

		public ActorType Sender
		{
			get
			{
				return _sender;
			}
			set
			{
				_sender = value;
			}
		}
		
		public ActorType Receiver
		{
			get
			{
				return _receiver;
			}
			set
			{
				_receiver = value;
			}
		}

		public PlayerType TargetPlayerType
		{
			get
			{
				return _targetPlayerType;
			}
			set
			{
				// Only Player and Opponent are accepted. Any other value throws ArgumentException
				// and leaves the field unchanged.
				if (value != PlayerType.Player && value != PlayerType.Opponent)
				{
					throw new System.ArgumentException();
				}

				_targetPlayerType = value;
			}
		}

		public ActorType ActualTargetPlayer
		{
			get
			{
				return _actualTargetPlayer;
			}
			set
			{
				_actualTargetPlayer = value;
			}
		}

		public virtual bool IsForwardableCommand
		{
			get
			{
				return true;
			}
		}

		public virtual CommandValidity Validate(GameSession gameSession)
		{
			return CommandValidity.Valid;
		}

		public void DetermineActualTargetPlayer()
		{
			// Resolves only once: an already resolved target, or a sender that is not a valid
			// player, leaves the field untouched.
			if (_actualTargetPlayer == ActorType.Unknown && GameTools.IsValidPlayer(_sender))
			{
				// If our target is ourself, then we are our own target.
				_actualTargetPlayer = _targetPlayerType == PlayerType.Player ? _sender : GameTools.GetOtherPlayer(_sender);
			}
		}

		public void LogDebug(string verb, int sessionId)
		{
			string commandText = "GameCommand " + verb + " :\n";
			commandText += "- Type : " + GetType() + " - ";
			commandText += "- Sender : " + _sender + " - ";
			commandText += "- Receiver : " + _receiver + '\n';

			// A negative session id, such as -1, logs without the session prefix.
			if (sessionId > -1)
			{
				UnityEngine.Debug.Log("[Session #" + sessionId + "] " + commandText);
			}
			else
			{
				UnityEngine.Debug.Log(commandText);
			}
		}

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy, so reference-typed fields in subclasses are
			// shared with the original.
			return MemberwiseClone();
		}
	}
}
