// Stand-in for Unity's animation (Animator, AnimatorStateInfo, StateMachineBehaviour, legacy Animation):
// not the real library. Parameters are kept; nothing is drawn. A state that is asked for (SetTrigger, Play, or
// SetBool(name, true) / SetInteger where the asset names that parameter) runs to its end by itself a frame
// later, while its object is active, as a clip of one frame: the behaviours that its states carry get OnStateEnter
// and OnStateExit, and its clip's events call their methods on the object's components (as SendMessage does). A legacy Animation that is played is playing until the end of that frame, then its clip's events
// are called alike. Which events a trigger, state, parameter or clip raises is the asset's data: the placeholder
// bundle's "animations" (UnityEngine.AssetBundles.cs). GetCurrentAnimatorStateInfo counts a state as finished.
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
        private List<KeyValuePair<string, int>> _asked = new List<KeyValuePair<string, int>>();
        private Dictionary<string, string[]> _clipEvents;
        private Dictionary<string, StateMachineBehaviour> _stateBehaviours;

        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            Ask(name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
            _asked.RemoveAll(delegate(KeyValuePair<string, int> asked) { return asked.Key == name; });
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
            if (value && _clipEvents != null && _clipEvents.ContainsKey(name))
            {
                Ask(name);
            }
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
            if (_clipEvents != null && _clipEvents.ContainsKey(name + "=" + value))
            {
                Ask(name + "=" + value);
            }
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
            Ask(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(1f);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        // The controller's behaviours of type T: those its states carry (the asset's data), else one made on first
        // request, as the controller asset would hold it.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] behaviours = GetBehaviours<T>();
            return behaviours[0];
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            MakeStateBehaviours();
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

        internal void SetClipEvents(Dictionary<string, string[]> clipEvents)
        {
            _clipEvents = clipEvents;
        }

        // A state's entries name its clip's events (methods) and the behaviours it carries: "Type" or "Type {serialised
        // fields as JSON}", one behaviour of this controller for each such entry.
        private void MakeStateBehaviours()
        {
            if (_clipEvents == null || _stateBehaviours != null)
            {
                return;
            }
            _stateBehaviours = new Dictionary<string, StateMachineBehaviour>();
            foreach (string[] entries in _clipEvents.Values)
            {
                foreach (string entry in entries)
                {
                    int space = entry.IndexOf(' ');
                    System.Type type = EngineCore.FindType(space < 0 ? entry : entry.Substring(0, space));
                    if (type == null || !typeof(StateMachineBehaviour).IsAssignableFrom(type) || _stateBehaviours.ContainsKey(entry))
                    {
                        continue;
                    }
                    StateMachineBehaviour behaviour = ScriptableObject.CreateInstance(type) as StateMachineBehaviour;
                    if (space > 0)
                    {
                        Newtonsoft.Json.JsonConvert.PopulateObject(entry.Substring(space + 1), behaviour, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new SerialisedFields() });
                    }
                    _stateBehaviours[entry] = behaviour;
                    _behaviours.Add(behaviour);
                }
            }
        }

        private void Ask(string name)
        {
            _asked.Add(new KeyValuePair<string, int>(name, EngineLoop.FrameCount));
            AnimationPlayer.Add(this);
        }

        // A state asked for before this frame runs to its end once its object is active (its entries in their order: a
        // behaviour's enter and exit, an event's method); false when none is left.
        internal bool EndAsked()
        {
            if (_asked.Count == 0)
            {
                return false;
            }
            if (!isActiveAndEnabled)
            {
                return true;
            }
            MakeStateBehaviours();
            List<KeyValuePair<string, int>> asked = _asked;
            _asked = new List<KeyValuePair<string, int>>();
            foreach (KeyValuePair<string, int> state in asked)
            {
                string[] entries;
                if (state.Value == EngineLoop.FrameCount)
                {
                    _asked.Add(state);
                }
                else if (_clipEvents != null && _clipEvents.TryGetValue(state.Key, out entries))
                {
                    foreach (string entry in entries)
                    {
                        StateMachineBehaviour behaviour;
                        if (_stateBehaviours.TryGetValue(entry, out behaviour))
                        {
                            behaviour.OnStateEnter(this, new AnimatorStateInfo(0f), 0);
                            behaviour.OnStateExit(this, new AnimatorStateInfo(1f), 0);
                        }
                        else
                        {
                            AnimationPlayer.CallEvent(gameObject, entry);
                        }
                    }
                }
            }
            return _asked.Count > 0;
        }

        // Fills the serialised fields (public or [SerializeField], private ones too) of a behaviour made from data.
        private sealed class SerialisedFields : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(System.Type objectType)
            {
                return new List<System.Reflection.MemberInfo>(objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic));
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Writable = true;
                return property;
            }
        }
    }

    // The animations asked for and not ended; the frame loop ends them (EngineCore.Step calls EndAsked).
    internal static class AnimationPlayer
    {
        private static readonly List<Behaviour> _playing = new List<Behaviour>();

        internal static void Add(Behaviour animation)
        {
            if (!_playing.Contains(animation))
            {
                _playing.Add(animation);
            }
        }

        internal static void EndAsked()
        {
            foreach (Behaviour playing in _playing.ToArray())
            {
                if (playing == null || !(playing is Animator ? ((Animator)playing).EndAsked() : ((Animation)playing).EndAsked()))
                {
                    _playing.Remove(playing);
                }
            }
        }

        internal static void Clear()
        {
            _playing.Clear();
        }

        internal static void CallEvents(GameObject go, Dictionary<string, string[]> clipEvents, string name)
        {
            string[] methods;
            if (clipEvents != null && name != null && clipEvents.TryGetValue(name, out methods))
            {
                foreach (string method in methods)
                {
                    CallEvent(go, method);
                }
            }
        }

        // An animation event: its method called on the components of the object, as SendMessage does.
        internal static void CallEvent(GameObject go, string method)
        {
            if (go != null && go.activeInHierarchy)
            {
                go.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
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
        private string _played;
        private Dictionary<string, string[]> _clipEvents;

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

        // The default clip, named "" in the asset's data.
        public bool Play()
        {
            return Play(string.Empty);
        }

        public bool Play(string animation)
        {
            _playedFrame = EngineLoop.FrameCount;
            _played = animation;
            AnimationPlayer.Add(this);
            return true;
        }

        public void Stop()
        {
            _playedFrame = -1;
            _played = null;
        }

        public void Stop(string name)
        {
            Stop();
        }

        internal void SetClipEvents(Dictionary<string, string[]> clipEvents)
        {
            _clipEvents = clipEvents;
        }

        // The clip played before this frame ends: its events are called; false when nothing is left to end.
        internal bool EndAsked()
        {
            if (_played == null)
            {
                return false;
            }
            if (_playedFrame == EngineLoop.FrameCount || !isActiveAndEnabled)
            {
                return true;
            }
            string played = _played;
            _played = null;
            AnimationPlayer.CallEvents(gameObject, _clipEvents, played);
            return _played != null;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying;
        }
    }
}
