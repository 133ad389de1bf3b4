/*
 * Ends the sender's turn: it is valid only when base validation passes and the sender is the
 * session's active player, and it is not forwardable.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class EndTurnCommand : PlayerGameCommand
    {
        public EndTurnCommand() : base()
        {
        }

        /// <summary>
        /// Carried with the command for whoever processes it; Validate does not read it.
        /// </summary>
        public bool ForcedByServer
        {
            get;
            set;
        }
        
        public override bool IsForwardableCommand { get { return false; } }
        
        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            // Check player currently playing
            if (! (gameSession.IsActivePlayer(_sender)) )
            {
                return CommandValidity.PlayerIsNotActive;
            }

            return CommandValidity.Valid;
        }
    }
}
