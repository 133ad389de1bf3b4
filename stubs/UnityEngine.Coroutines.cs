// Stand-in for the Unity engine (coroutines, yield instructions): not the engine; a plain scheduler driven
// by UnityEngine.EngineLoop.Step. A coroutine runs up to its first yield when it is started;
// then: null or any unknown object = next frame; WaitForSeconds = game time (Time.time);
// WaitForEndOfFrame = end of the current frame; WaitForFixedUpdate = after the next FixedUpdate;
// CustomYieldInstruction (WWW among them) = while keepWaiting; a nested IEnumerator or a Coroutine = until it
// completes; AsyncOperation = until isDone.
// An exception inside a coroutine is logged (Debug.LogException) and ends it, as in Unity.

using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Child,
            AsyncOp
        }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal WaitKind _waitKind;
        internal float _resumeTime;
        internal Coroutine _child;
        internal Coroutine _parent;
        internal AsyncOperation _asyncOp;
        internal int _readyFrame;
        internal bool _done;
        internal bool _nested;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        private float _progress;
        private bool _allowSceneActivation = true;
        private int _doneFrame = -1;

        public event Action<AsyncOperation> completed;

        public bool isDone
        {
            get
            {
                if (!_isDone && _doneFrame >= 0 && Time.frameCount >= _doneFrame && _allowSceneActivation)
                {
                    SetDone();
                }
                return _isDone;
            }
        }

        public float progress
        {
            get
            {
                if (isDone)
                {
                    return 1f;
                }
                if (_doneFrame >= 0 && Time.frameCount >= _doneFrame)
                {
                    return 0.9f;
                }
                return _progress;
            }
        }

        public bool allowSceneActivation
        {
            get { return _allowSceneActivation; }
            set { _allowSceneActivation = value; }
        }

        // Completes on the frame after it was made (scene loads and asset requests of the stand-in).
        internal void CompleteNextFrame()
        {
            _doneFrame = Time.frameCount + 1;
        }

        internal void SetProgress(float value)
        {
            _progress = value;
        }

        internal void SetDone()
        {
            if (_isDone)
            {
                return;
            }
            _isDone = true;
            _progress = 1f;
            Action<AsyncOperation> handler = completed;
            if (handler != null)
            {
                handler(this);
            }
        }
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> _active = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            _active.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until its next yield and records what it waits for.
        private static void Advance(Coroutine c)
        {
            if (c._done)
            {
                return;
            }
            c._waitKind = Coroutine.WaitKind.None;
            bool more;
            try
            {
                more = c._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c._done)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object current = c._routine.Current;
            if (current == null)
            {
                WaitNextFrame(c);
                return;
            }
            WaitForSeconds seconds = current as WaitForSeconds;
            if (seconds != null)
            {
                c._waitKind = Coroutine.WaitKind.Seconds;
                c._resumeTime = Time.time + seconds.m_Seconds;
                return;
            }
            if (current is WaitForEndOfFrame)
            {
                c._waitKind = Coroutine.WaitKind.EndOfFrame;
                return;
            }
            if (current is WaitForFixedUpdate)
            {
                c._waitKind = Coroutine.WaitKind.FixedUpdate;
                c._readyFrame = Time.frameCount + 1;
                return;
            }
            Coroutine other = current as Coroutine;
            if (other != null)
            {
                if (other._done)
                {
                    WaitNextFrame(c);
                    return;
                }
                c._waitKind = Coroutine.WaitKind.Child;
                c._child = other;
                if (other._parent == null)
                {
                    other._parent = c;
                }
                return;
            }
            AsyncOperation op = current as AsyncOperation;
            if (op != null)
            {
                c._waitKind = Coroutine.WaitKind.AsyncOp;
                c._asyncOp = op;
                return;
            }
            IEnumerator nested = current as IEnumerator;
            if (nested != null)
            {
                Coroutine child = new Coroutine(c._owner, nested, null);
                child._parent = c;
                child._nested = true;
                c._waitKind = Coroutine.WaitKind.Child;
                c._child = child;
                _active.Add(child);
                Advance(child);
                return;
            }
            WaitNextFrame(c);
        }

        private static void WaitNextFrame(Coroutine c)
        {
            c._waitKind = Coroutine.WaitKind.NextFrame;
            c._readyFrame = Time.frameCount + 1;
        }

        private static void Finish(Coroutine c)
        {
            c._done = true;
            _active.Remove(c);
            Coroutine parent = c._parent;
            if (parent != null && !parent._done && parent._waitKind == Coroutine.WaitKind.Child && parent._child == c)
            {
                parent._child = null;
                Advance(parent);
            }
        }

        private static bool OwnerAlive(Coroutine c)
        {
            if ((object)c._owner == null)
            {
                return true;
            }
            return !c._owner._destroyed;
        }

        private static void ResumeWhere(Predicate<Coroutine> ready)
        {
            Coroutine[] snapshot = _active.ToArray();
            foreach (Coroutine c in snapshot)
            {
                if (c._done)
                {
                    continue;
                }
                if (!OwnerAlive(c))
                {
                    Kill(c);
                    continue;
                }
                if (ready(c))
                {
                    Advance(c);
                }
            }
        }

        internal static void ResumeFixedUpdate()
        {
            ResumeWhere(delegate (Coroutine c)
            {
                return c._waitKind == Coroutine.WaitKind.FixedUpdate && Time.frameCount >= c._readyFrame;
            });
        }

        internal static void ResumeUpdate()
        {
            ResumeWhere(delegate (Coroutine c)
            {
                switch (c._waitKind)
                {
                    case Coroutine.WaitKind.NextFrame:
                        return Time.frameCount >= c._readyFrame;
                    case Coroutine.WaitKind.Seconds:
                        return Time.time >= c._resumeTime;
                    case Coroutine.WaitKind.AsyncOp:
                        return c._asyncOp.isDone;
                    case Coroutine.WaitKind.Child:
                        return c._child == null || c._child._done;
                    default:
                        return false;
                }
            });
        }

        internal static void ResumeEndOfFrame()
        {
            ResumeWhere(delegate (Coroutine c)
            {
                return c._waitKind == Coroutine.WaitKind.EndOfFrame;
            });
        }

        private static void Kill(Coroutine c)
        {
            if (c._done)
            {
                return;
            }
            c._done = true;
            _active.Remove(c);
            if (c._waitKind == Coroutine.WaitKind.Child && c._child != null && c._child._parent == c && c._child._nested)
            {
                Kill(c._child);
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null)
            {
                Kill(c);
            }
        }

        internal static void StopRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _active.ToArray())
            {
                if ((object)c._owner == (object)owner && ReferenceEquals(c._routine, routine))
                {
                    Kill(c);
                }
            }
        }

        internal static void StopNamed(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in _active.ToArray())
            {
                if ((object)c._owner == (object)owner && c._methodName == methodName && !c._nested)
                {
                    Kill(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _active.ToArray())
            {
                if ((object)c._owner == (object)owner)
                {
                    Kill(c);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in _active)
            {
                c._done = true;
            }
            _active.Clear();
        }
    }
}
