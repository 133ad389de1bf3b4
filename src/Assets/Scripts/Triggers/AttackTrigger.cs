/*
 * Fires on attack events that pass the filters of an AttackTriggerHolder. Depending on its
 * settings, the attack must come from the owning card, from the chosen player side, and be of the
 * chosen attack type. The time reference then picks the event class: Before needs an
 * AttackStartedArgs and After needs an AttackEndedArgs. So a trigger fires at an attack's start or
 * at its end, never both.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class AttackTrigger : Trigger
    {
        private AttackTriggerHolder _infos;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as AttackTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            // Checks the attack matches
            if (_infos.OnlyByThisCard)
            {
                // With OnlyByThisCard set, an event that is not an AttackEventArgs fails too. It
                // has no source card id to compare with the owner card's session id.
                var attackArgs = eventArguments as AttackEventArgs;
                if ((attackArgs == null) || (attackArgs.SourceCardId != _ownerCard.SessionId))
                {
                    return false;
                }
            }

            if (_infos.Player != PlayerType.Any)
            {
                var player = _infos.Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                if (player != eventArguments.EventActor)
                {
                    return false;
                }
            }

            if (_infos.AttackType != AttackType.Any)
            {
                var attackArgs = eventArguments as AttackEventArgs;
                // An event that is not an AttackEventArgs skips this attack type filter instead of
                // failing. The time reference switch below still decides.
                if (attackArgs != null)
                {
                    var matchAttackType = GameTools.DoesAttackFlagsMatchAttackType(attackArgs.AttackFlags,
                                                                                   _infos.AttackType);
                    if (!matchAttackType)
                    {
                        return false;
                    }
                }
            }

            // All infos are matching, check the moment the attack event is triggering
            switch (_infos.TimeReference)
            {

                case TimeReference.Before:
                    var beginPerformed = eventArguments as AttackStartedArgs;
                    if (beginPerformed != null)
                    {
                        return true;
                    }
                    break;
                case TimeReference.After:
                    var endPerformed = eventArguments as AttackEndedArgs;
                    if (endPerformed != null)
                    {
                        return true;
                    }
                    break;
            }
            // Reached for a time reference with no case, or for an event of the wrong class for
            // the chosen moment.
            return false;
        }
    }
}
