/*
 * Direct-damage action that carries a damage type and a visual type from its holder, plus a card
 * type and id that keep their defaults until set from outside.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class InflictDamageGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private InflictDamageGameplayActionHolder _infos;

        public DamageType DamageType { get { return _infos.DamageType; } }

        public VisualDamageType VisualDamageType { get { return _infos.VisualDamageType; } }

        private CardType _cardType;
        public CardType CardType { get { return _cardType; } set { _cardType = value; } }

        private int _cardId;
        public int CardId { get { return _cardId; } set { _cardId = value; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as InflictDamageGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        /// <summary>
        /// Only combat damage counts here; any other damage type answers false, unlike an attack,
        /// which always answers true.
        /// </summary>
        public override bool DoesInflictDamage()
        {
            return DamageType == DamageType.CombatDamage;
        }
    }
}
