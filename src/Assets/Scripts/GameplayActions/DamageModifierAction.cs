/*
 * Damage-modifier action whose holder sets filters on player, card type, damage type and attack
 * type; IsActivatedBy tests an incoming hit against them.
 */
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class DamageModifierAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private DamageModifierActionHolder _infos;

        public CardType CardType { get { return _infos.CardType; } }

        public DamageType DamageType { get { return _infos.DamageType; } }

        public AttackType AttackType { get { return _infos.AttackType; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as DamageModifierActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        /// <summary>
        /// Each filter passes when it is set to Any or when it matches, and the first failing
        /// filter returns false; e.g. TargetPlayer Any with a fixed card type stops at the card
        /// check for a card of another type.
        /// </summary>
        public bool IsActivatedBy(PlayerType player, CardType cardType, DamageType damageType, AttackFlags attackFlags)
        {
            if (TargetPlayer != PlayerType.Any && TargetPlayer != player)
                return false;

            if (CardType != Scripts.CardType.Any && CardType != cardType)
                return false;

            if (DamageType != DamageType.Any && DamageType != damageType)
                return false;

            // Attack type is tested on the flags through GameTools.DoesAttackFlagsMatchAttackType
            // rather than by equality.
            if (AttackType != AttackType.Any && !GameTools.DoesAttackFlagsMatchAttackType(attackFlags, AttackType))
                return false;

            return true;
        }
    }
}
