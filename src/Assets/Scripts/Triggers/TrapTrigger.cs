/*
 * Fires when a trap disappears after having been triggered, as reported by a TrapDisappearedArgs.
 * A trap that vanished without being triggered never counts.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class TrapTrigger : Trigger
    {
        private TrapTriggerHolder _infos;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as TrapTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var trapDisappearedEvent = eventArguments as TrapDisappearedArgs;
            if (trapDisappearedEvent != null)
            {
                if (!trapDisappearedEvent.HasBeenTriggered)
                {
                    return false;
                }

                // TrapHeldByCard requires the trap's reference card to be the owning card itself.
                // AnyTrapOwnByPlayer accepts any trap whose reference card belongs to the owning
                // player. Other activation types fall through to false.
                switch (_infos.ActivationType)
                {       
                    case TrapActivationType.TrapHeldByCard:
                        return trapDisappearedEvent.ReferenceCard == _ownerCard;
                    case TrapActivationType.AnyTrapOwnByPlayer:
                        return trapDisappearedEvent.ReferenceCard.OwnerPlayer == _ownerPlayer;
                }   
            }

            return false;
        }
    }
}
