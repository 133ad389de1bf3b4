/*
 * Absorb-damage action that only holds its data holder; all targeting and value reads come from
 * the base class through GetInfos.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class AbsorbDamageGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private AbsorbDamageGameplayActionHolder _infos;

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as AbsorbDamageGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }
    }
}
