// Stand-in for Unity's animation (Animator, AnimatorStateInfo, StateMachineBehaviour, legacy Animation):
// inert holder, not the real library. Parameters are kept; nothing is animated. As with the tweens, a state
// that is played counts as finished at once (normalizedTime 1, not playing); a legacy Animation that is played
// is playing until the end of that frame (a clip of one frame). State machine behaviours get
// their OnStateEnter/OnStateExit only from RaiseStateEnter/RaiseStateExit (stand-in-only, for the start
// program and the tests).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(float normalizedTime)
        {
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return _integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void Play(string stateName)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(1f);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        // The controller's behaviours of type T; one is made on first request, as the controller asset would hold it.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] behaviours = GetBehaviours<T>();
            return behaviours[0];
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (StateMachineBehaviour behaviour in _behaviours)
            {
                T typed = behaviour as T;
                if (typed != null)
                {
                    found.Add(typed);
                }
            }
            if (found.Count == 0)
            {
                T created = ScriptableObject.CreateInstance<T>();
                _behaviours.Add(created);
                found.Add(created);
            }
            return found.ToArray();
        }

        public void RaiseStateEnter(string stateName)
        {
            foreach (StateMachineBehaviour behaviour in _behaviours.ToArray())
            {
                behaviour.OnStateEnter(this, new AnimatorStateInfo(0f), 0);
            }
        }

        public void RaiseStateExit(string stateName)
        {
            foreach (StateMachineBehaviour behaviour in _behaviours.ToArray())
            {
                behaviour.OnStateExit(this, new AnimatorStateInfo(1f), 0);
            }
        }
    }

    public sealed class AnimationState
    {
        public AnimationState(string name)
        {
            this.name = name;
            speed = 1f;
        }

        public string name { get; private set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private int _playedFrame = -1;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    _states[name] = state;
                }
                return state;
            }
        }

        public bool isPlaying
        {
            get { return _playedFrame == EngineLoop.FrameCount; }
        }

        public bool Play()
        {
            _playedFrame = EngineLoop.FrameCount;
            return true;
        }

        public bool Play(string animation)
        {
            _playedFrame = EngineLoop.FrameCount;
            return true;
        }

        public void Stop()
        {
            _playedFrame = -1;
        }

        public void Stop(string name)
        {
            _playedFrame = -1;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying;
        }
    }
}
