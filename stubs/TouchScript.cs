// Stand-in for TouchScript (TouchManager, gestures, layers, touches): inert holder, not the real library.
// No device is read; events are raised only when code calls the Raise* members. A finger is a touch that carries its
// hit (what it is on): begun, it presses the PressGestures of what it is on and of its parents; ended, it releases the
// ReleaseGestures of what it began on and taps the TapGestures of what it is on when it began on it too. An object
// whose Collider is switched off is hit by no finger (the touch's Hit is empty, so GetHitTarget and gestures skip it).
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Hit;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public interface ITouch
    {
        int Id { get; }
        Vector2 Position { get; }
        ITouchHit Hit { get; }
    }

    public class TouchPoint : ITouch
    {
        private ITouchHit _hit;

        public TouchPoint(int id, Vector2 position)
        {
            Id = id;
            Position = position;
        }

        public int Id { get; set; }
        public Vector2 Position { get; set; }

        // What the touch is on; nothing while its collider is switched off, as a ray passes through it.
        public ITouchHit Hit
        {
            get
            {
                if (_hit == null || _hit.Transform == null)
                {
                    return _hit;
                }
                Collider collider = _hit.Transform.GetComponent<Collider>();
                return collider != null && !collider.enabled ? null : _hit;
            }
            set { _hit = value; }
        }
    }

    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(IList<ITouch> touches)
        {
            Touches = touches;
        }

        public IList<ITouch> Touches { get; private set; }
    }

    public interface ITouchManager
    {
        event EventHandler<TouchEventArgs> TouchesBegan;
        event EventHandler<TouchEventArgs> TouchesMoved;
        event EventHandler<TouchEventArgs> TouchesEnded;

        IList<TouchLayer> Layers { get; }
        IList<ITouch> ActiveTouches { get; }

        Transform GetHitTarget(Vector2 position);
    }

    public sealed class TouchManager : MonoBehaviour
    {
        public static ITouchManager Instance
        {
            get { return TouchManagerInstance.Instance; }
        }
    }

    public sealed class TouchManagerInstance : ITouchManager
    {
        private static TouchManagerInstance _instance;

        private readonly List<TouchLayer> _layers = new List<TouchLayer>();
        private readonly List<ITouch> _activeTouches = new List<ITouch>();
        private readonly Dictionary<ITouch, Transform> _beganOn = new Dictionary<ITouch, Transform>();

        public static TouchManagerInstance Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TouchManagerInstance();
                }
                return _instance;
            }
        }

        public event EventHandler<TouchEventArgs> TouchesBegan;
        public event EventHandler<TouchEventArgs> TouchesMoved;
        public event EventHandler<TouchEventArgs> TouchesEnded;

        public IList<TouchLayer> Layers
        {
            get { return _layers; }
        }

        public IList<ITouch> ActiveTouches
        {
            get { return _activeTouches; }
        }

        internal void AddLayer(TouchLayer layer)
        {
            if (!_layers.Contains(layer))
            {
                _layers.Add(layer);
            }
        }

        internal void RemoveLayer(TouchLayer layer)
        {
            _layers.Remove(layer);
        }

        public Transform GetHitTarget(Vector2 position)
        {
            foreach (ITouch touch in _activeTouches)
            {
                Transform hit = HitTransform(touch);
                if (touch.Position == position && hit != null)
                {
                    return hit;
                }
            }
            return null;
        }

        public void RaiseTouchesBegan(IList<ITouch> touches)
        {
            foreach (ITouch touch in touches)
            {
                _activeTouches.Add(touch);
                _beganOn[touch] = HitTransform(touch);
                foreach (PressGesture gesture in GesturesOn<PressGesture>(_beganOn[touch]))
                {
                    gesture.RaisePressed();
                }
            }
            var handler = TouchesBegan;
            if (handler != null) handler(this, new TouchEventArgs(touches));
        }

        public void RaiseTouchesMoved(IList<ITouch> touches)
        {
            var handler = TouchesMoved;
            if (handler != null) handler(this, new TouchEventArgs(touches));
        }

        public void RaiseTouchesEnded(IList<ITouch> touches)
        {
            foreach (ITouch touch in touches)
            {
                _activeTouches.Remove(touch);
                Transform began;
                _beganOn.TryGetValue(touch, out began);
                _beganOn.Remove(touch);
                foreach (ReleaseGesture gesture in GesturesOn<ReleaseGesture>(began))
                {
                    gesture.RaiseReleased();
                }
                foreach (TapGesture gesture in GesturesOn<TapGesture>(HitTransform(touch)))
                {
                    if (began != null && began.IsChildOf(gesture.transform))
                    {
                        gesture.RaiseTapped();
                    }
                }
            }
            var handler = TouchesEnded;
            if (handler != null) handler(this, new TouchEventArgs(touches));
        }

        private static Transform HitTransform(ITouch touch)
        {
            return touch.Hit == null ? null : touch.Hit.Transform;
        }

        // The gestures that are on, on the touched object and its parents, as TouchScript hands them a touch.
        private static List<T> GesturesOn<T>(Transform hit) where T : Gesture
        {
            List<T> gestures = new List<T>();
            for (Transform part = hit; part != null; part = part.parent)
            {
                foreach (T gesture in part.gameObject.GetComponents<T>())
                {
                    if (gesture.isActiveAndEnabled)
                    {
                        gestures.Add(gesture);
                    }
                }
            }
            return gestures;
        }
    }
}

namespace TouchScript.Hit
{
    public interface ITouchHit
    {
        Transform Transform { get; }
    }

    public class TouchHit : ITouchHit
    {
        public TouchHit(Transform transform)
        {
            Transform = transform;
        }

        public Transform Transform { get; private set; }
    }
}

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        protected virtual void Awake()
        {
            TouchManagerInstance.Instance.AddLayer(this);
        }

        protected virtual void OnDestroy()
        {
            TouchManagerInstance.Instance.RemoveLayer(this);
        }
    }

    public class CameraLayer : TouchLayer
    {
    }
}

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
    }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        public void RaiseTapped()
        {
            var handler = Tapped;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class PressGesture : Gesture
    {
        public event EventHandler<EventArgs> Pressed;

        public void RaisePressed()
        {
            var handler = Pressed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class LongPressGesture : Gesture
    {
        public event EventHandler<EventArgs> LongPressed;

        public void RaiseLongPressed()
        {
            var handler = LongPressed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class ReleaseGesture : Gesture
    {
        public event EventHandler<EventArgs> Released;

        public void RaiseReleased()
        {
            var handler = Released;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class PanGesture : Gesture
    {
        public event EventHandler<EventArgs> PanStarted;
        public event EventHandler<EventArgs> Panned;
        public event EventHandler<EventArgs> PanCompleted;

        public Vector3 LocalDeltaPosition { get; set; }

        public void RaisePanStarted()
        {
            var handler = PanStarted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void RaisePanned(Vector3 localDelta)
        {
            LocalDeltaPosition = localDelta;
            var handler = Panned;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void RaisePanCompleted()
        {
            var handler = PanCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : PanGesture
    {
    }
}

namespace TouchScript.Tags
{
    public sealed class Tags
    {
    }
}

namespace TouchScript.Pointers
{
    public class Pointer : TouchPoint
    {
        public Pointer(int id, Vector2 position) : base(id, position)
        {
        }
    }
}

namespace TouchScript.Devices.Display
{
    public interface IDisplayDevice
    {
    }
}
