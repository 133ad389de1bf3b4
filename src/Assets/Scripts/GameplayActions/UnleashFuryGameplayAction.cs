/*
 * Gameplay action that stores an unleash-fury holder: ResolveInfos sets it, and GetInfos and Infos
 * both return that same holder.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
	/// <summary>
	/// Unleash fury gameplay action.
	/// </summary>
	[System.Serializable]
	public class UnleashFuryGameplayAction : GameplayAction
	{
		#region Serialized Fields

		[SerializeField]
		[fsProperty]
		private UnleashFuryGameplayActionHolder _infos;

		#endregion

		#region Serialized Property Accessors

		public UnleashFuryGameplayActionHolder Infos { get { return _infos; } }

		#endregion
		
		#region ISerializable Related Methods

		/// <summary>
		/// The as-cast stores null for a holder of any other type, so Infos then returns null.
		/// </summary>
		public override void ResolveInfos(GameplayActionHolder infos)
		{
			_infos = infos as UnleashFuryGameplayActionHolder;
		}

		protected override GameplayActionHolder GetInfos()
		{
			return _infos;
		}
		#endregion
	}

}
