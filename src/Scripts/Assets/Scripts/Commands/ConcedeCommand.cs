/*
 * Lets a player concede: it is not forwardable, and it is valid whenever base validation passes.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class ConcedeCommand : PlayerGameCommand
    {
        public ConcedeCommand() : base()
        {
        }

        public override bool IsForwardableCommand { get { return false; } }


        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);

            // Only base validation is checked, so conceding needs no turn or game-state condition.
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            return CommandValidity.Valid;
        }
    }
}
