/*
 * Execution modes, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum ExecMode
    {
        None,
        Solo,
        Multiplayer,
        Server,
        Replay,
        Tutorial,
    }
}
