/*
 * Energy action that reads its type and amount from the holder; it fumbles only for a temporary
 * gain on a target whose energy the session reports as full, and any other energy type never
 * fumbles.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class EnergyGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private EnergyGameplayActionHolder _infos;

        public EnergyActionType EnergyActionType { get { return _infos.EnergyActionType; } }

        public int Amount { get { return _infos.Amount; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as EnergyGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            if (_infos.EnergyActionType == EnergyActionType.TemporaryGain)
                return gameSession.IsCharacterAtFullEnergy(TargetActor);
            return false;
        }
    }
}
