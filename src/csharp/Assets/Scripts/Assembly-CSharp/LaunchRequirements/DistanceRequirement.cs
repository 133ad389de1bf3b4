/*
 * A launch requirement that passes when the distance between the players lies in an inclusive
 * range. The range comes from its DistanceRequirementHolder, which is supplied through
 * ResolveInfos.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.LaunchRequirements
{
	[Serializable]
	public class DistanceRequirement : LaunchRequirement
	{
		public int MinimumDistance
		{
			get
			{
				return this._infos.MininumDistance;
			}
		}

		public int MaximumDistance
		{
			get
			{
				return this._infos.MaxinumDistance;
			}
		}

		public DistanceType MaximumDistanceType
		{
			get
			{
				return this._infos.MaxDistanceType;
			}
		}

		public override void ResolveInfos(LaunchRequirementHolder infos)
		{
			this._infos = (infos as DistanceRequirementHolder);
		}

		protected override LaunchRequirementHolder GetInfos()
		{
			return this._infos;
		}

		public override bool IsValid(GameSession gameSession)
		{
			int distanceBetweenPlayers = gameSession.GetDistanceBetweenPlayers();
			// Only the Constant type sets a maximum. Any other type leaves it at 0, so only a
			// distance of 0 can pass, and only when the minimum is 0 or less.
			int maximum = 0;
			switch (this.MaximumDistanceType)
			{
			case DistanceType.Constant:
				maximum = this.MaximumDistance;
				break;
			}
			return distanceBetweenPlayers >= this.MinimumDistance && distanceBetweenPlayers <= maximum;
		}

		[SerializeField]
		[fsProperty]
		private DistanceRequirementHolder _infos;
	}
}
