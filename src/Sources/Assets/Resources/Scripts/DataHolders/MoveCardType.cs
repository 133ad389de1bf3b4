/*
 * Ways to move a card: Cycle, Discard or Destroy.
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum MoveCardType
    {
        Cycle,
        Discard,
        Destroy,
    }
}
