/*
 * Visual damage kinds, with None as 0 followed by twelve others up to Shield (12).
 */
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    public enum VisualDamageType
    {
        None,
        Claws,
        Sword,
        Gun,
        Punch,
        Magic,
        Flytox,
        Mine,
        MachineGun,
        RocketLauncher,
        Grenade,
        Injury,
        Shield,
    }
}
