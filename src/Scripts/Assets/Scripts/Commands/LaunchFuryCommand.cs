/*
 * Asks to unleash the sender's fury. Validate returns the first failing check, in order: base
 * validation, the sender being active, and then the fury being unleashable.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class LaunchFuryCommand : PlayerGameCommand
    {
        public LaunchFuryCommand()
        {
        }

        public override CommandValidity Validate( GameSession gameSession )
        {
            CommandValidity validityServer = base.Validate( gameSession );
            if( validityServer != CommandValidity.Valid )
            {
                return validityServer;
            }

            if( !gameSession.IsActivePlayer( _sender ) )
            {
                return CommandValidity.PlayerIsNotActive;
            }

            // Only reached by the active player, so an inactive player gets PlayerIsNotActive even
            // if their fury could be unleashed.
            if( !gameSession.IsFuryUnleashable( _sender ) )
            {
                return CommandValidity.FuryNotUnleashable;
            }

            return CommandValidity.Valid;
        }
    }
}
