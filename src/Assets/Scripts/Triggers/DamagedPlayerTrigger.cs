/*
 * Fires when a character takes damage that passes the filters of a DamagedPlayerTriggerHolder. The
 * filters cover the player hit, the card that dealt the damage, the damage type, a minimum amount
 * and the player who caused it. Each filter returns false at the first mismatch, so every
 * configured condition must hold.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class DamagedPlayerTrigger : Trigger
    {
        private DamagedPlayerTriggerHolder _infos;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as DamagedPlayerTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            // Checks the player matches
            if (_infos.Player != PlayerType.Any)
            {
                var player = _infos.Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                if (player != eventArguments.EventActor)
                {
                    return false;
                }
            }

            // Checks if this is the right event
            var damageEvent = eventArguments as CharacterDamagedArgs;
            if (damageEvent == null)
            {
                return false;
            }

            // With OnlyByThisCard set, the damage must have been dealt by the owning card,
            // compared by session id.
            if (_infos.OnlyByThisCard && damageEvent.DamageCardId != _ownerCard.SessionId)
            {
                return false;
            }

            // Zero or negative damage never fires, even when no minimum is set.
            if (damageEvent.DamageAmount <= 0)
            {
                return false;
            }

            if ((_infos.DamageType != DamageType.Any) && (damageEvent.DamageType != _infos.DamageType))
            {
                return false;
            }

            // A MinimumDamage of 0 or less disables this check. With a minimum of 3, a hit of 2 is
            // rejected and a hit of 3 passes.
            if ((_infos.MinimumDamage > 0) && (damageEvent.DamageAmount < _infos.MinimumDamage))
            {
                return false;
            }

            // Damager is compared with DamageSource, the player who dealt the damage. Player above
            // is compared with EventActor instead.
            if (_infos.Damager != PlayerType.Any)
            {
                var damager = _infos.Damager == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                if (damager != damageEvent.DamageSource)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
