/*
 * Gameplay action whose data is a status holder. ResolveInfos stores the holder and GetInfos hands
 * it back. Status and ActivateGuard read through to it, so ResolveInfos must first be given a
 * holder of the matching type.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
	[System.Serializable]
	public class StatusGameplayAction : GameplayAction 
	{
		#region Serialized Fields

		[fsProperty]
		[SerializeField]
		private StatusGameplayActionHolder _infos;

		#endregion

		#region Serialized Property Accessors

		public CharacterStatus Status { get { return _infos.Status; } }
		public bool ActivateGuard { get { return _infos.ActivateGuard; } }

		#endregion



		#region ISerializable Related Methods

		/// <summary>
		/// The as-cast leaves _infos null when given any other holder type, and the accessors then
		/// throw.
		/// </summary>
		public override void ResolveInfos(GameplayActionHolder infos)
		{
			_infos = infos as StatusGameplayActionHolder;
		}

		protected override GameplayActionHolder GetInfos()
		{
			return _infos;
		}

		#endregion

		#region PR Cheat

		public override bool WillFumble(GameSession gameSession)
		{
			// Returns true only when the target's current status and guard state both already
			// equal the held values.
			var isSameStatus = gameSession.GetCharacterCurrentStatus(TargetActor) == _infos.Status;
			var isSameGuard = gameSession.IsCharacterGuardActivated(TargetActor) == _infos.ActivateGuard;

			return (isSameStatus && isSameGuard);
		}
		
		#endregion

	}
}
