// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent, UnityEvent<T0..T3>): not the
// engine; the listeners added in code are kept and invoked for real, in the order they were added
// (there are no persistent, inspector-made listeners: GetPersistentEventCount is 0).

using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    public enum PersistentListenerMode
    {
        EventDefined = 0,
        Void = 1,
        Object = 2,
        Int = 3,
        Float = 4,
        String = 5,
        Bool = 6
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> _listeners = new List<Delegate>();

        // A copy with the same listeners (used by Instantiate, where Unity copies an event's listeners).
        internal UnityEventBase CloneWithListeners()
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            lock (_listeners)
            {
                copy._listeners = new List<Delegate>(_listeners);
            }
            return copy;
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

        // Listeners added in code (the stand-in's own count; not a Unity member).
        internal int ListenerCount
        {
            get
            {
                lock (_listeners)
                {
                    return _listeners.Count;
                }
            }
        }

        public int GetPersistentEventCount()
        {
            return 0;
        }

        public Object GetPersistentTarget(int index)
        {
            return null;
        }

        public string GetPersistentMethodName(int index)
        {
            return string.Empty;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
        }

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            return obj.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);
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

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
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
