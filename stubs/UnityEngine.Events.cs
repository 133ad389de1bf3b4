// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent, UnityEvent<T0>, UnityEvent<T0, T1>):
// not the engine; the listeners added in code are kept and invoked for real, in the order they were added,
// after the persistent ones that a placeholder prefab holds (a method of a component, by name; Instantiate points
// them at the copy's component).

using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> _listeners = new List<Delegate>();
        private List<KeyValuePair<Object, string>> _persistent = new List<KeyValuePair<Object, string>>();

        // A copy with the same listeners (used by Instantiate, where Unity copies an event's listeners), the persistent
        // ones pointed at the copies of their targets.
        internal UnityEventBase CloneWithListeners(IDictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            lock (_listeners)
            {
                copy._listeners = new List<Delegate>(_listeners);
            }
            copy._persistent = new List<KeyValuePair<Object, string>>();
            foreach (KeyValuePair<Object, string> call in _persistent)
            {
                Object target;
                copy._persistent.Add(new KeyValuePair<Object, string>(map.TryGetValue(call.Key, out target) ? target : call.Key, call.Value));
            }
            return copy;
        }

        internal void AddPersistentListener(Object target, string methodName)
        {
            _persistent.Add(new KeyValuePair<Object, string>(target, methodName));
        }

        protected void InvokePersistent()
        {
            foreach (KeyValuePair<Object, string> call in _persistent.ToArray())
            {
                MonoBehaviour target = call.Key as MonoBehaviour;
                if (target != null)
                {
                    EngineCore.SendMessageTo(target, call.Value, null);
                }
            }
        }

        internal void AddDelegate(Delegate listener)
        {
            if (listener == null)
            {
                return;
            }
            lock (_listeners)
            {
                _listeners.Add(listener);
            }
        }

        internal void RemoveDelegate(Delegate listener)
        {
            if (listener == null)
            {
                return;
            }
            lock (_listeners)
            {
                _listeners.RemoveAll(delegate (Delegate d) { return d.Equals(listener); });
            }
        }

        internal Delegate[] Snapshot()
        {
            lock (_listeners)
            {
                return _listeners.ToArray();
            }
        }

        public void RemoveAllListeners()
        {
            lock (_listeners)
            {
                _listeners.Clear();
            }
        }

        public override string ToString()
        {
            return base.ToString() + " " + GetType().FullName;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
