/*
 * Fires on a FuryUnleashedArgs event raised by the configured side. Any other event class returns
 * false.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class UnleashedFuryTrigger : Trigger
    {
        private UnleashedFuryTriggerHolder _infos;

        [UsedImplicitly] public PlayerType Player => _infos.Player;

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            // Checks the base conditions
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var furyUnleashedArgs = eventArguments as FuryUnleashedArgs;
            if (furyUnleashedArgs != null)
            {
                // With PlayerType.Any, every fury unleash fires. Otherwise the actor must be the
                // owner for Player, or the player GameTools.GetOtherPlayer returns for other
                // values.
                if (Player != PlayerType.Any)
                {
                    var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                    return player == eventArguments.EventActor;
                }
                return true;
            }

            return false;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as UnleashedFuryTriggerHolder;
        }
    }
}
