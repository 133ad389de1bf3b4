/*
 * Attack action that exposes its holder's settings as read-only properties and always answers true
 * to DoesInflictDamage.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class AttackGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private AttackGameplayActionHolder _infos;

        /// <summary>
        /// Each of these reads throws if ResolveInfos was not given an AttackGameplayActionHolder.
        /// </summary>
        public int Value { get { return _infos.Value; } }

        public int Range { get { return _infos.Range; } }

        public VisualDamageType VisualDamageType { get { return _infos.VisualDamageType; } }

        public bool IgnoreGuard { get { return _infos.IgnoreGuard; } }

        public bool HasAdditionalActionAfterAttack { get { return _infos.HasAdditionalActionAfterAttack; } }

        public GameplayActionHolder AdditionalAction { get { return _infos.AdditionalAction; } }

        public AttackEmitterType EmitterType { get { return _infos.EmitterType; } }

        /// <summary>
        /// Card type and id are not taken from the holder; they keep their defaults until set from
        /// outside, and Clone copies them with the rest of the object.
        /// </summary>
        private CardType _cardType;
        public CardType CardType { get { return _cardType; } set { _cardType = value; } }

        private int _cardId;
        public int CardId { get { return _cardId; } set { _cardId = value; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as AttackGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool DoesInflictDamage()
        {
            return true;
        }
    }
}
