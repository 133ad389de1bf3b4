/*
 * Fires at the beginning or end of a player's turn, as chosen by the holder's TurnEventType, when
 * that turn's actor matches the configured side.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class TurnEventTrigger : Trigger
    {
        private TurnEventTriggerHolder _infos;

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            // Both flags start false. A TurnEventType with no case keeps turnEventMatches false,
            // so the trigger never fires.
            var turnEventMatches = false;
            var playerMatches = false;
            switch (_infos.TurnEventType)
            {
                case TurnEventType.Begin:
                    turnEventMatches = (eventArguments as PlayerTurnBeganArgs) != null;
                    break;
                case TurnEventType.End:
                    turnEventMatches = (eventArguments as PlayerTurnEndedArgs) != null;
                    break;
            }

            if (_infos.Player != PlayerType.Any)
            {
                // Player picks the owner; any other non-Any value picks the player
                // GameTools.GetOtherPlayer returns. The turn event's actor must be that player.
                var player = _infos.Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                playerMatches = player == eventArguments.EventActor;
            }
            else
            {
                playerMatches = true;
            }

            return turnEventMatches && playerMatches;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as TurnEventTriggerHolder;
        }
    }
}
