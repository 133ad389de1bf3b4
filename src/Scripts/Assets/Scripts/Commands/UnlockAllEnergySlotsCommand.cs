/*
 * Debug command with no data or logic beyond its base class.
 */
using System;

namespace Assets.Scripts
{
    [Serializable]
    public class UnlockAllEnergySlotsCommand : DebugPlayerGameCommand
    {
        public UnlockAllEnergySlotsCommand()
        {
        }
    }
}
