/*
 * Special skills, with None as 0 and the default.
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum SpecialSkill
    {
        None,
        IgnoreMoveMalus,
        IgnoreStrengthMalus,
        ImmuneToPushback,
        CancelPushback,
    }
}
