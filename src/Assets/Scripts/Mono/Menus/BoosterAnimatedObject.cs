using System;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus
{
    /// <summary>
    /// The animated machine of the card pack opening; its animation events mark the steps of the opening
    /// </summary>
    public class BoosterAnimatedObject : MonoBehaviour
    {
        public event EventHandler ZoomReady;
        public event EventHandler CloseToEndReady;
        public event EventHandler StartEndAnim;

        // Animation event: the machine is zoomed on
        public void OnZoomReady()
        {
            var handler = ZoomReady;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        // Animation event: the opening animation is about to end, the cards can come out
        public void OnCloseToEnd()
        {
            var handler = CloseToEndReady;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        // Animation event: the end animation starts
        public void OnStartEndAnim()
        {
            var handler = StartEndAnim;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
