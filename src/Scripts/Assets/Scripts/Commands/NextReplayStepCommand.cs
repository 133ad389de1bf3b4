/*
 * Advances a replay by one step; it is not forwardable, and it is only valid in a replay game.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class NextReplayStepCommand : PlayerGameCommand
    {
        public NextReplayStepCommand() : base()
        {
        }

        public override bool IsForwardableCommand { get { return false; } }


        public override CommandValidity Validate(GameSession gameSession)
        {
            // Base validation is not called, so the sender checks applied to other commands don't
            // apply here.
            if( ! Menu.IsReplayGame() )
            {
                return CommandValidity.NotAReplayGame;
            }

            return CommandValidity.Valid;
        }
    }
}
