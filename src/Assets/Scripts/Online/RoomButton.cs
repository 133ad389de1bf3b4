/*
 * Component that only holds the HostData of a room, set and read by other code.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Mono.Menus
{
    public class RoomButton : MonoBehaviour
    {
        public HostData Host { get; set; }
    }

}
