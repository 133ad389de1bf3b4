/*
 * Whether a task is Repeatable (0) or Ordered (1).
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum TaskOrderType
    {
        Repeatable,
        Ordered
    }
}
