/*
 * Kinds of task, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum TaskType
    {
        None,
        Mission,        
        Achievment,        
        Quest,
        LevelUp,
        SeasonReset
    }
}
