/*
 * Character classes. None is 0, and Any sits at 10 between Scientist (9) and PeonMedieval (11),
 * followed by PeonSciFi (12).
 */
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    public enum CharacterClassType
    {
        None,
        Knight,
        Wizard,
        Ninja,
        Hunter,
        Mecha,
        Soldier,
        Pirate,
        Fighter,
        Scientist,
        Any,
        PeonMedieval,
        PeonSciFi,
    }
}
