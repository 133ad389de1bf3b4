/*
 * Heal action with no extra settings; it fumbles when the session reports the target actor at full
 * life, with TargetActor judged after owner-based retargeting.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class HealGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private HealGameplayActionHolder _infos;

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as HealGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            return gameSession.IsCharacterAtFullLife(TargetActor);
        }
    }   
}
