/*
 * Reports that a client is ready; it is not forwardable, and Validate returns Valid without
 * calling base validation.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class NotifyClientIsReadyCommand : PlayerGameCommand
    {
        public NotifyClientIsReadyCommand()
        {
        }

        public override bool IsForwardableCommand { get { return false; } }

        public override CommandValidity Validate(GameSession gameSession)
        {
            return CommandValidity.Valid;
        }
    }
}
