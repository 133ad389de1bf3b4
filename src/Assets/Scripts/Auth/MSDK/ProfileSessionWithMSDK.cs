/*
 * Routes profile login and migration commands, letting a login arrive with a Uplay id and ticket,
 * or later through the MSDK handler's silent-login callback, and otherwise falling back to the
 * base session's handling.
 */
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
    public class ProfileSessionWithMSDK : ProfileSession
    {
        private MsdkHandler _msdkHandler;

		public ProfileSessionWithMSDK (NodeProfile profile) : base(profile)
		{
		    _msdkHandler = MsdkHandler.Instance;
 		}

        /// <summary>
        /// Picks a path: id plus ticket logs in at once, a missing mail address waits for silent
        /// login, and anything else goes to the base class.
        /// </summary>
        protected override void OnLoginProfileCommand(LoginProfileCommand command)
        {
            if (!string.IsNullOrEmpty(command.UplayId) && !string.IsNullOrEmpty(command.VallaraTicket))
            {
                VallaraSession.SetMainInstanceBySource(VallaraSessionSource.PLAYGROUND);
                // Subscribes before calling Login, so a completion raised during the call still
                // reaches the handler.
                _profile.LoginCompleted += LoginCompletedHandler;
                _profile.Login(command.UplayId, command.VallaraTicket, _key, true);
            }
            else if (string.IsNullOrEmpty(command.MailAddress))
            {
                // Plain assignment replaces any callback set earlier, so only the latest command's
                // wait triggers a login.
                _msdkHandler.OnSilentLoginDone = silentLoginDoneHandler;
            }
            else
            {
                base.OnLoginProfileCommand(command);
            }
        }

        protected override void OnMigrationProfileCommand(MigrationProfileCommand command)
        {
            if (!string.IsNullOrEmpty(command.UplayId) && !string.IsNullOrEmpty(command.VallaraTicket))
            {
                _profile.MigrationCompleted += MigrationCompletedHandler;
                // The command's Force flag is passed through unchanged to the profile's migration.
                _profile.Migrate(command.UplayId, command.VallaraTicket, command.Force);
            }
            else
            {
                base.OnMigrationProfileCommand(command);
            }
        }

        private void silentLoginDoneHandler(SilentLoginData loginData)
        {
            // Tags the session as mobile-auth before logging in with the ids that silent login
            // returned.
            VallaraSession.SetMainInstanceBySource(VallaraSessionSource.MOBILEAUTH);
            _profile.LoginCompleted += LoginCompletedHandler;
            _profile.Login(loginData.VallaraId, loginData.VallaraTicket, _key, true);
        }
    }
}
