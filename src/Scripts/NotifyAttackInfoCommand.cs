/*
 * Server command pairing an AttackInfo with its HitInfos; both start at their type's default value
 * until assigned.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyAttackInfoCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private AttackInfo _attackInfo;

		[fsProperty]
		[SerializeField]
		private HitInfos _hitInfos;

		public AttackInfo AttackInfo
		{
			get
			{
				return _attackInfo;
			}
			set
			{
				_attackInfo = value;
			}
		}

		public HitInfos HitInfos
		{
			get
			{
				return _hitInfos;
			}
			set
			{
				_hitInfos = value;
			}
		}
	}
}
