/*
 * Fires on a GuardModifiedArgs whose change type equals the configured one. The event's actor must
 * also match the configured player side. Other event classes never fire.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class GuardTrigger : Trigger
    {
        private GuardTriggerHolder _infos; 

        [UsedImplicitly] public PlayerType Player => _infos.Player;

        [UsedImplicitly] public GuardChangeType ChangeType => _infos.ChangeType;

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            // Checks the base conditions
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var updatedGuardEvent = eventArguments as GuardModifiedArgs;
            if (updatedGuardEvent != null)
            {
                // Checks for the player condition
                var playerTypeMatched = true;
                // The change type is compared directly with the event's value, not derived from an
                // amount.
                var updateMatched = updatedGuardEvent.ChangeType == ChangeType;
                // PlayerType.Any skips the actor check. Otherwise Player picks the owner, and
                // other values pick the player GameTools.GetOtherPlayer returns.
                if (Player != PlayerType.Any)
                {
                    var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                    playerTypeMatched = player == eventArguments.EventActor;
                }

                return playerTypeMatched && updateMatched;
            }

            return false;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as GuardTriggerHolder;
        }
    }
}
