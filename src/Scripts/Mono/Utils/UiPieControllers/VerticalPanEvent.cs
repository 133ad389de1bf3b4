/*
 * Declares an event type whose listeners each receive one float argument.
 */
using UnityEngine.Events;

namespace Assets.Scripts.Mono
{
    public class VerticalPanEvent : UnityEvent<float>
    {
        public VerticalPanEvent() : base() {}
    }
}
