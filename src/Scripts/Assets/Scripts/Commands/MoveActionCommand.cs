/*
 * Carries a requested board position for the target player's character. Validate returns the first
 * failed check, in this order: the base command checks, the sender being the active player, enough
 * remaining moves for the distance, and the position being among those reachable with a move
 * action.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class MoveActionCommand : PlayerGameCommand
    {
        [FullSerializer.fsProperty]
        [SerializeField]
        private int _position;

        public MoveActionCommand()
        {
        }

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }



        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            // Check player is active
            if (!gameSession.IsActivePlayer(_sender))
            {
                return CommandValidity.PlayerIsNotActive;
            }

            // Check moves available
            int distance = gameSession.GetDistanceToPlayer(ActualTargetPlayer, Position);
            // The distance may equal the remaining moves but not exceed them: a distance of 3 with
            // 2 moves left is rejected, while 3 moves left passes.
            if (gameSession.GetCharacterRemainingMoves(ActualTargetPlayer) < distance)
            {
                return CommandValidity.NotEnoughRemainingMoves;
            }

            // Check if position is reachable
            var reachablePosition = gameSession.GetReachablePositionsWithMoveAction(ActualTargetPlayer);
            if (!reachablePosition.Contains(_position))
            {
                return CommandValidity.UnreachablePosition;
            }

            return CommandValidity.Valid;
        }
    }
}
