/*
 * A BasicPopup that adds only a public RetryButton reference.
 */
using Assets.Scripts.Mono.Menus.Popups;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Popups
{
    public class ConnectionLostPopup : BasicPopup
    {
        public Button RetryButton;
    }
}
