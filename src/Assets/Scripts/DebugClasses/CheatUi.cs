/*
 * Draws a debug overlay of four buttons, two on each side of the screen, that send cheat commands
 * to the server. Awake computes the button rectangles and works out which player is hosted locally
 * and who the opponent is. On each OnGUI call, at most one command is built and then sent through
 * NetworkGatewayManager.Default.
 */
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.DebugClasses
{
    public class CheatUi : MonoBehaviour
    {
        private const float ButtonWidth = 100;
        private const float ButtonHeight = 60;
        private const float Margin = 10;
        /// <summary>
        /// Static readonly values are computed once, from the screen height at the time the class
        /// is first initialized, so a later resolution change does not move the buttons. GUI y
        /// grows downward, so the HighTop row sits below the LowTop row: at 768 pixels high they
        /// are 384 and 307.2.
        /// </summary>
        private static readonly float HighTop = Screen.height * 0.5f;
        private static readonly float LowTop = Screen.height * 0.4f;
        private Rect _winRect;
        private Rect _loseRect;
        private Rect _energyRect;
        private Rect _restoreLifeRect;

        private ActorType _owner;
        private ActorType _opponent;

        private void Awake()
        {
            _winRect = new Rect(Margin, HighTop, ButtonWidth, ButtonHeight);
            _loseRect = new Rect(Margin, LowTop, ButtonWidth, ButtonHeight);
            // The right-hand column is placed at the screen width minus the button width and
            // margin: at 1024 wide, x is 914.
            _energyRect = new Rect(Screen.width - ButtonWidth - Margin, HighTop, ButtonWidth, ButtonHeight);
            _restoreLifeRect = new Rect(Screen.width - ButtonWidth - Margin, LowTop, ButtonWidth, ButtonHeight);

            _owner = Menu.DetermineHostedPlayer();
            _opponent = GameTools.GetOtherPlayer(_owner);
        }

        private void OnGUI()
        {
            DebugPlayerGameCommand command = null;

            if (GUI.Button(_winRect, "Auto Win"))
            {
                command = new ForceWinCommand
                              {
                                  ActualTargetPlayer = _owner,
                                  Sender = _owner,
                                  Receiver = ActorType.Server
                              };
            }
            // A loss is produced by forcing a win for the opponent, using the same command type as
            // Auto Win.
            if (GUI.Button(_loseRect, "Auto Lose"))
            {
                command = new ForceWinCommand
                              {
                                  ActualTargetPlayer = _opponent,
                                  Sender = _owner,
                                  Receiver = ActorType.Server
                              };
            }
            if (GUI.Button(_energyRect, "Unlock Energy"))
            {
                command = new UnlockAllEnergySlotsCommand
                              {
                                  ActualTargetPlayer = _owner,
                                  Sender = _owner,
                                  Receiver = ActorType.Server
                              };
            }
            if (GUI.Button(_restoreLifeRect, "Restore Life"))
            {
                command = new RestoreLifeCommand
                              {
                                  ActualTargetPlayer = _owner,
                                  Sender = _owner,
                                  Receiver = ActorType.Server
                              };
            }
            // GUI.Button returns true only for the click event, so most OnGUI calls send nothing.
            // If several checks were to pass in one call, the last one assigned would be the only
            // command sent.
            if (command != null)
            {
                NetworkGatewayManager.Default.Send(command);
            }
        }
    }
}
