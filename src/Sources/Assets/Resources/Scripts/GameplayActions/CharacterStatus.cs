/*
 * Character statuses, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum CharacterStatus
    {
        None,
        Poisoned,
        Confused,
        Moonsicked,
    }
}
