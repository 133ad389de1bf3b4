/*
 * Starting stats for one player, as sent in the two player slots of NotifyGameIsReadyGameCommand:
 * class, hit points, speed and a fury card index. The fields are plain serialized values with
 * pass-through properties and no range checks.
 */
using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class InitializationPlayerInfos
	{
		[fsProperty]
		[SerializeField]
		private CharacterClassType _class;

		[fsProperty]
		[SerializeField]
		private int _hitPoints;

		[fsProperty]
		[SerializeField]
		private int _speed;

		[fsProperty]
		[SerializeField]
		private int _furyCardIndex;

		public CharacterClassType Class
		{
			get
			{
				return _class;
			}
			set
			{
				_class = value;
			}
		}

		public int HitPoints
		{
			get
			{
				return _hitPoints;
			}
			set
			{
				_hitPoints = value;
			}
		}

		public int Speed
		{
			get
			{
				return _speed;
			}
			set
			{
				_speed = value;
			}
		}

		public int FuryCardIndex
		{
			get
			{
				return _furyCardIndex;
			}
			set
			{
				_furyCardIndex = value;
			}
		}
	}
}
