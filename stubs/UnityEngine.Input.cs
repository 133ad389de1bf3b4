// Stand-in for Unity's input (Input, Touch, TouchPhase, KeyCode): inert holder, not the real library.
// No device is read: no touch, no key, unless code sets the stand-in's state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public sealed class Input
    {
        private static readonly List<Touch> _touches = new List<Touch>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static Touch[] touches
        {
            get { return _touches.ToArray(); }
        }

        public static int touchCount
        {
            get { return _touches.Count; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        // Stand-in only: the touches and the keys pressed this frame, as a test sets them.
        public static void SetTouches(params Touch[] touches)
        {
            _touches.Clear();
            _touches.AddRange(touches);
        }

        public static void SetKeyDown(KeyCode key, bool down)
        {
            if (down)
            {
                _keysDown.Add(key);
            }
            else
            {
                _keysDown.Remove(key);
            }
        }
    }
}
