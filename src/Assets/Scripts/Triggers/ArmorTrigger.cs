/*
 * Decides whether an armor change fires this card's trigger. ResolveInfos must store an
 * ArmorTriggerHolder before IsActivatedBy is called. The event must pass the shared base checks
 * and be an ArmorUpdatedArgs whose amount sign agrees with the configured change type. It must
 * also come from the configured player side.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class ArmorTrigger : Trigger
    {
        /// <summary>
        /// Set by ResolveInfos. The as cast leaves it null when a holder of another type is passed.
        /// </summary>
        private ArmorTriggerHolder _infos;

        [UsedImplicitly] public PlayerType Player => _infos.Player;

        [UsedImplicitly] public AmountUpdateType ChangeType => _infos.ChangeType;

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            // Checks the base conditions
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }
            if ((eventArguments as ArmorUpdatedArgs) == null)
            {
                return false;
            }

            var updateMatched = false;
            var eventArgs = eventArguments as ArmorUpdatedArgs;
            // A positive amount matches only Gain and a negative one only Loss. For example,
            // Amount -2 with ChangeType Loss matches. An amount of zero leaves updateMatched
            // false, so it never fires.
            if (eventArgs.Amount > 0)
            {
                updateMatched = ChangeType == AmountUpdateType.Gain;
            }
            if (eventArgs.Amount < 0)
            {
                updateMatched = ChangeType == AmountUpdateType.Loss;
            }

            // Checks for the player condition
            var playerTypeMatched = true;
            if (Player != PlayerType.Any)
            {
                // Player picks the owner; any other non-Any value picks the player
                // GameTools.GetOtherPlayer returns for the owner. That player must be the actor
                // that raised the event.
                var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                playerTypeMatched = player == eventArguments.EventActor;
            }

            return playerTypeMatched && updateMatched;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as ArmorTriggerHolder;
        }
    }
}
