/*
 * Fires when a character movement event matches a MovedPlayerTriggerHolder. The moving character
 * must belong to the configured side. The event's PerformedMovement must also have the
 * CharacterMovement value that the configured MoveCondition maps to. Each MoveCondition maps to
 * the CharacterMovement of the same name, except Any, which maps to Move.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class MovedPlayerTrigger : Trigger
    {
        private MovedPlayerTriggerHolder _infos;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as MovedPlayerTriggerHolder;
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

            var moveEvent = eventArguments as CharacterMovedArgs;
            if (moveEvent != null)
            {
                // Each case returns at once with the result of Has for its mapped movement, so no
                // later check runs.
                switch (_infos.MoveCondition)
                {
                    case MoveCondition.Any:
                        // Any does not accept every event. It still needs the Move movement to be
                        // present.
                        return moveEvent.PerformedMovement.Has(CharacterMovement.Move);
                    case MoveCondition.Advance:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.Advance);
                    case MoveCondition.Retreat:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.Retreat);
                    case MoveCondition.MoveOver:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.MoveOver);
                    case MoveCondition.EndMoveOnBoardLimit:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.EndMoveOnBoardLimit);
                    case MoveCondition.EndMoveNextToOtherPlayer:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.EndMoveNextToOtherPlayer);
                    case MoveCondition.EndMoveBehindOtherPlayer:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.EndMoveBehindOtherPlayer);
                    case MoveCondition.EndMoveInFrontOfOtherPlayer:
                        return moveEvent.PerformedMovement.Has(CharacterMovement.EndMoveInFrontOfOtherPlayer);
                }
            }
            // Reached for events that are not CharacterMovedArgs, and for MoveCondition values
            // with no case.
            return false;
        }
    }
}
