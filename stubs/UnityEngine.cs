// Stand-in for the Unity engine (object model, component lifecycle, frame loop): not the engine; a plain
// stand-in that lets the game's code run outside Unity.
//
// Object model: Object (name, Unity's "== null" for destroyed objects), GameObject, Component,
// Behaviour, MonoBehaviour, Transform (parent/children, local values with parent TRS), RectTransform,
// ScriptableObject. AddComponent calls Awake then OnEnable when the object is active in the hierarchy; Start
// runs once before the first Update of a behaviour; the message methods (Awake, OnEnable, Start, Update,
// LateUpdate, FixedUpdate, OnDisable, OnDestroy) are found by reflection, private ones too, as Unity does.
// Destroy is deferred to the end of the frame; DestroyImmediate is not. Prefab-like assets (placeholders
// loaded from asset bundles) are GameObjects outside the scene: they get no lifecycle calls until they are
// instantiated.
//
// Stand-in-only API (not Unity's), for the start program and the tests:
//   UnityEngine.EngineLoop.Step(float deltaTime)
//       one frame: advances Time.time (scaled), deltaTime, unscaledTime, unscaledDeltaTime,
//       realtimeSinceStartup, frameCount; then runs pending Start calls, FixedUpdate, Update,
//       coroutines waiting on null/WaitForSeconds/... , LateUpdate, OnGUI (once), WaitForEndOfFrame
//       continuations, the deferred Destroy calls, and OnApplicationQuit after Application.Quit.
//   UnityEngine.EngineLoop.Run(Func<bool> until, int maxFrames, float deltaTime)
//       steps frames until `until` returns true (checked before each frame) or maxFrames frames ran;
//       returns whether `until` became true.
//   UnityEngine.EngineLoop.Reset()
//       destroys every object, clears coroutines, time, Application.Quit's flag and RequestedScene.
//   UnityEngine.EngineLoop.RequestedScene
//       the last scene name asked for by Application.LoadLevel/LoadLevelAsync or
//       SceneManager.LoadScene/LoadSceneAsync (null when none).
//   UnityEngine.EngineLoop.Scenes
//       the scene builders by scene name (the build settings' scenes; kept across Reset). A scene asked for is
//       loaded at the end of that frame: the objects not kept (DontDestroyOnLoad) go, then its builder runs.
//   UnityEngine.EngineLoop.CreateAsset(string name)
//       a GameObject outside the scene (a prefab that a scene references): components added to it get no
//       lifecycle calls; Instantiate makes a live copy.
//   UnityEngine.EngineLoop.FrameCount  frames stepped since the last Reset.
//   UnityEngine.EngineLoop.QuitRequested  true once Application.Quit was called (until Reset).
//   UnityEngine.EngineLoop.PauseApplication(bool paused)
//       sends OnApplicationFocus(!paused) and OnApplicationPause(paused) to the running behaviours.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Object
    {
        private static int _nextInstanceId = 1;

        private int _instanceId;
        private string _name;
        internal bool _destroyed;
        internal bool _destroyPending;

        public Object()
        {
            _instanceId = _nextInstanceId++;
            _name = string.Empty;
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        internal static bool IsNullOrDestroyed(Object o)
        {
            return (object)o == null || o._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull && yNull)
            {
                return true;
            }
            if (xNull || yNull)
            {
                return false;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        // Called on the shallow copy made by Instantiate: gives it a fresh identity and state.
        internal virtual void ResetCloneState()
        {
            _instanceId = _nextInstanceId++;
            _destroyed = false;
            _destroyPending = false;
        }

        internal Object ShallowClone()
        {
            Object copy = (Object)MemberwiseClone();
            copy.ResetCloneState();
            return copy;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return EngineCore.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineCore.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)EngineCore.Instantiate(original, null, true, true, position, rotation);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            EngineCore.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            EngineCore.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = EngineCore.FindObjects(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = EngineCore.FindObjects(typeof(T), false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineCore.FindObjects(type, false).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        private int _layer;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t == typeof(RectTransform))
                    {
                        rect = true;
                    }
                }
            }
            Transform tr = rect ? new RectTransform() : new Transform();
            tr._gameObject = this;
            _transform = tr;
            _components.Add(tr);
            EngineCore.Register(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        // A GameObject outside the scene (prefab-like asset): no lifecycle calls until instantiated.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            Transform tr = new Transform();
            tr._gameObject = this;
            _transform = tr;
            _components.Add(tr);
            if (!asset)
            {
                EngineCore.Register(this);
            }
        }

        // For clones: the transform is supplied by the caller.
        internal GameObject(bool noTransform)
        {
        }

        internal static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_isAsset || _destroyed)
                {
                    return false;
                }
                if (!_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform != null ? _transform._parent : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineCore.RefreshHierarchy(this);
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineCore.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents<T>(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T)
                {
                    results.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            EngineCore.CollectInChildren(this, type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            EngineCore.CollectInChildren(this, typeof(T), includeInactive, list, false);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb._destroyed)
                {
                    received |= EngineCore.SendMessageTo(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineCore.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.IndexOf('/') >= 0)
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    string first = slash < 0 ? path : path.Substring(0, slash);
                    if (go.transform.parent == null && go.name == first)
                    {
                        if (slash < 0)
                        {
                            return go;
                        }
                        Transform t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void ResetCloneState()
        {
            base.ResetCloneState();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject != null ? _gameObject._transform : null; }
        }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject != null && _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject != null ? _gameObject.GetComponent<T>() : default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            _gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_destroyed; }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _running;
        internal bool _started;

        internal override void OnEnabledChanged()
        {
            EngineCore.RefreshBehaviour(this);
        }

        internal override void ResetCloneState()
        {
            base.ResetCloneState();
            _awoken = false;
            _running = false;
            _started = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_gameObject != null && !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = EngineCore.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result = method.Invoke(this, value == null ? new object[0] : new object[] { value });
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                return null;
            }
            if (_gameObject != null && !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineScheduler.StopRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineScheduler.Stop(routine);
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineScheduler.StopNamed(this, methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public bool hasChanged { get; set; }

        internal override void ResetCloneState()
        {
            base.ResetCloneState();
            _parent = null;
            _children = new List<Transform>();
        }

        internal void CopyLocalValuesFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)_parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t._parent)
            {
                if ((object)t == (object)this)
                {
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = _gameObject != null && _gameObject.activeInHierarchy;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
            }
            hasChanged = true;
            if (p != null && p._gameObject != null && p._gameObject._isAsset && _gameObject != null && !_gameObject._isAsset)
            {
                EngineCore.MakeAsset(_gameObject);
            }
            if (_gameObject != null && wasActive != _gameObject.activeInHierarchy)
            {
                EngineCore.RefreshHierarchy(_gameObject);
            }
            EngineCore.NotifyParentChanged(this);
        }

        private static float SafeDiv(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            string[] parts = n.Split('/');
            Transform current = this;
            foreach (string part in parts)
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if ((object)t == (object)p)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetSiblingIndex()
        {
            return _parent != null ? _parent._children.IndexOf(this) : EngineCore.RootIndex(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                return;
            }
            List<Transform> list = _parent._children;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                SetSiblingIndex(_parent._children.Count - 1);
            }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set
            {
                _localPosition = value;
                hasChanged = true;
            }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set
            {
                _localRotation = value;
                hasChanged = true;
            }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set
            {
                _localScale = value;
                hasChanged = true;
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (_parent == null)
                {
                    return _localScale;
                }
                return Vector3.Scale(_parent.lossyScale, _localScale);
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set
            {
                _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
                hasChanged = true;
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set
            {
                _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
                hasChanged = true;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(SafeDiv(v.x, _localScale.x), SafeDiv(v.y, _localScale.y), SafeDiv(v.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World)
            {
                position = position + translation;
            }
            else
            {
                position = position + TransformDirection(translation);
            }
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            if (target != null)
            {
                LookAt(target.position, Vector3.up);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                return new Vector2(p.x, p.y);
            }
            set
            {
                Vector3 p = localPosition;
                localPosition = new Vector3(value.x, value.y, p.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offsetChange = value - offsetMin;
                _sizeDelta = _sizeDelta - offsetChange;
                anchoredPosition = anchoredPosition + Vector2.Scale(offsetChange, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offsetChange = value - offsetMax;
                _sizeDelta = _sizeDelta + offsetChange;
                anchoredPosition = anchoredPosition + Vector2.Scale(offsetChange, _pivot);
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform p = parent as RectTransform;
            if (p != null)
            {
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
            return new Vector2(Screen.width, Screen.height);
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize();
                float w = _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * parentSize.x;
                float h = _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * parentSize.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            int i = (int)axis;
            Vector2 sd = _sizeDelta;
            sd[i] = size - (_anchorMax[i] - _anchorMin[i]) * parentSize[i];
            _sizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineCore.RegisterScriptable(so);
            EngineCore.CallMessage(so, "Awake");
            EngineCore.CallMessage(so, "OnEnable");
            return so;
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    // The stand-in's frame loop (not a Unity API): see the top of this file.
    public static class EngineLoop
    {
        private static bool _quitSent;

        public static string RequestedScene { get; set; }

        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // Set by Application.Quit; OnApplicationQuit is sent to the running behaviours at the end of that frame.
        public static bool QuitRequested { get; internal set; }

        // As when the player is sent to the background (paused = true) or comes back: OnApplicationFocus(!paused)
        // and OnApplicationPause(paused) on every running behaviour.
        public static void PauseApplication(bool paused)
        {
            EngineCore.SendToRunning("OnApplicationFocus", !paused);
            EngineCore.SendToRunning("OnApplicationPause", paused);
        }

        internal static void AfterFrame()
        {
            if (QuitRequested && !_quitSent)
            {
                _quitSent = true;
                EngineCore.SendToRunning("OnApplicationQuit", null);
            }
        }

        public static int FrameCount
        {
            get { return Time.frameCount; }
        }

        public static void Step(float deltaTime)
        {
            EngineCore.Step(deltaTime);
        }

        public static bool Run(Func<bool> until, int maxFrames, float deltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (until != null && until())
                {
                    return true;
                }
                EngineCore.Step(deltaTime);
            }
            return until != null && until();
        }

        public static void Reset()
        {
            EngineCore.Reset();
            Resources.ClearRegistered();
            RequestedScene = null;
            QuitRequested = false;
            _quitSent = false;
        }

        public static GameObject CreateAsset(string name)
        {
            return GameObject.CreateAsset(name);
        }
    }

    internal static class EngineCore
    {
        private static readonly List<GameObject> _sceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methodCache = new Dictionary<string, MethodInfo>();
        private static readonly object _methodCacheLock = new object();

        internal static void Register(GameObject go)
        {
            _sceneObjects.Add(go);
        }

        internal static void RegisterScriptable(ScriptableObject so)
        {
            _scriptables.Add(so);
        }

        internal static List<GameObject> SceneObjects()
        {
            return new List<GameObject>(_sceneObjects);
        }

        internal static int RootIndex(Transform t)
        {
            int index = 0;
            foreach (GameObject go in _sceneObjects)
            {
                if (go._transform._parent == null)
                {
                    if ((object)go._transform == (object)t)
                    {
                        return index;
                    }
                    index++;
                }
            }
            return 0;
        }

        internal static void NotifyParentChanged(Transform t)
        {
            foreach (Component c in t._gameObject != null ? t._gameObject._components.ToArray() : new Component[0])
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._running)
                {
                    CallMessage(mb, "OnTransformParentChanged");
                }
            }
        }

        // ---- reflection on message methods ----

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + parameterCount;
            lock (_methodCacheLock)
            {
                MethodInfo cached;
                if (_methodCache.TryGetValue(key, out cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                _methodCache[key] = found;
                return found;
            }
        }

        internal static bool CallMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(target, null);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null && !mb._destroyed)
                {
                    if (mb._gameObject == null || mb._gameObject.activeInHierarchy)
                    {
                        CoroutineScheduler.Start(mb, routine, name);
                    }
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException != null ? e.InnerException : e);
            }
            return true;
        }

        private static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        // A loaded type by full or simple name (the game's assembly and the stand-ins).
        internal static Type FindType(string name)
        {
            lock (_typeCache)
            {
                Type cached;
                if (_typeCache.TryGetValue(name, out cached))
                {
                    return cached;
                }
            }
            Type found = null;
            // the assemblies of the stand-in's own load context first: a process may hold the game twice
            List<Assembly> assemblies = new List<Assembly>(AssemblyLoadContext.GetLoadContext(_standInAssembly).Assemblies);
            foreach (Assembly other in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assemblies.Contains(other))
                {
                    assemblies.Add(other);
                }
            }
            foreach (Assembly asm in assemblies)
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            if (found != null)
            {
                lock (_typeCache)
                {
                    _typeCache[name] = found;
                }
            }
            return found;
        }

        internal static void SendToRunning(string methodName, object value)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._destroyed && mb._running)
                {
                    SendMessageTo(mb, methodName, value);
                }
            }
        }

        internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
            object[] args = new object[] { value };
            if (m == null || value == null && m.GetParameters()[0].ParameterType.IsValueType)
            {
                m = FindMethod(mb.GetType(), methodName, 0);
                args = null;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(mb, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    CoroutineScheduler.Start(mb, routine, methodName);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException != null ? e.InnerException : e);
            }
            return true;
        }

        // ---- lifecycle ----

        internal static Component AddComponent(GameObject go, Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(go._transform is RectTransform))
                {
                    ReplaceTransform(go, new RectTransform());
                }
                return go._transform;
            }
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)attr;
                foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && required != componentType && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            InitSerializedFields(c, 0);
            c._gameObject = go;
            go._components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                _behaviours.Add(mb);
                RefreshBehaviour(mb);
            }
            return c;
        }

        // As Unity's deserialisation gives a scene's or a prefab's component: no serialised field of the game's classes
        // is null but an object reference; strings are empty, arrays and lists empty, events and serialisable classes made.
        private static void InitSerializedFields(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && !IsEngineBase(t) && t.Assembly != _standInAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!IsSerializedField(f) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    object value;
                    if (ft == typeof(string))
                    {
                        value = string.Empty;
                    }
                    else if (ft.IsArray)
                    {
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (depth < 7 && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        InitSerializedFields(value, depth + 1);
                    }
                    else
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                }
            }
        }

        private static void ReplaceTransform(GameObject go, Transform replacement)
        {
            Transform old = go._transform;
            replacement._gameObject = go;
            replacement.CopyLocalValuesFrom(old);
            replacement._parent = old._parent;
            replacement._children = old._children;
            if (old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = replacement;
            }
            foreach (Transform child in replacement._children)
            {
                child._parent = replacement;
            }
            int ci = go._components.IndexOf(old);
            go._components[ci] = replacement;
            go._transform = replacement;
            old._destroyed = true;
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._gameObject == null || mb._gameObject._isAsset)
            {
                return;
            }
            bool goActive = mb._gameObject.activeInHierarchy;
            if (goActive && !mb._awoken)
            {
                mb._awoken = true;
                CallMessage(mb, "Awake");
                if (mb._destroyed)
                {
                    return;
                }
                goActive = mb._gameObject.activeInHierarchy;
            }
            bool run = goActive && mb._enabled;
            if (run && !mb._running)
            {
                mb._running = true;
                CallMessage(mb, "OnEnable");
            }
            else if (!run && mb._running)
            {
                mb._running = false;
                CallMessage(mb, "OnDisable");
            }
            if (!goActive)
            {
                CoroutineScheduler.StopAll(mb);
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject != null)
                {
                    RefreshHierarchy(child._gameObject);
                }
            }
        }

        // Moves a hierarchy parented under an asset (a prefab) out of the scene.
        internal static void MakeAsset(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject g in all)
            {
                g._isAsset = true;
                _sceneObjects.Remove(g);
            }
        }

        // Active for the searches (GetComponent(s)InChildren): activeSelf up the chain, so that the
        // searches work on prefab assets as Unity's do.
        private static bool IsActiveForSearch(GameObject go)
        {
            for (Transform t = go._transform; t != null; t = t._parent)
            {
                if (t._gameObject == null || !t._gameObject._activeSelf || t._gameObject._destroyed)
                {
                    return false;
                }
            }
            return true;
        }

        internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !IsActiveForSearch(go))
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in go._transform._children)
            {
                if (child._gameObject != null)
                {
                    CollectInChildren(child._gameObject, type, includeInactive, list, firstOnly);
                    if (firstOnly && list.Count > 0)
                    {
                        return;
                    }
                }
            }
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in _sceneObjects)
                {
                    if (!go._destroyed && go.activeInHierarchy)
                    {
                        result.Add(go);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
                return result;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in _scriptables)
                {
                    if (!so._destroyed && type.IsInstanceOfType(so))
                    {
                        result.Add(so);
                        if (firstOnly)
                        {
                            return result;
                        }
                    }
                }
                return result;
            }
            foreach (GameObject go in _sceneObjects)
            {
                if (go._destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (c._destroyed || !type.IsInstanceOfType(c))
                    {
                        continue;
                    }
                    Behaviour b = c as Behaviour;
                    if (b != null && !b._enabled && !(c is Transform))
                    {
                        // Unity's FindObjectOfType returns disabled behaviours of active objects too.
                    }
                    result.Add(c);
                    if (firstOnly)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceGo = sourceComponent.gameObject;
            }
            if (sourceGo == null)
            {
                ScriptableObject sourceSo = original as ScriptableObject;
                if (sourceSo != null)
                {
                    ScriptableObject so = (ScriptableObject)CreateCloneInstance(sourceSo);
                    CopyFields(sourceSo, so, new Dictionary<Object, Object>(new ReferenceComparer()));
                    so.name = original.name + "(Clone)";
                    RegisterScriptable(so);
                    CallMessage(so, "Awake");
                    CallMessage(so, "OnEnable");
                    return so;
                }
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<GameObject> clones = new List<GameObject>();
            GameObject rootClone = CloneHierarchy(sourceGo, null, map, clones);
            rootClone.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component source = pair.Key as Component;
                if (source != null && !(source is Transform))
                {
                    ISerializationCallbackReceiver receiver = source as ISerializationCallbackReceiver;
                    if (receiver != null)
                    {
                        receiver.OnBeforeSerialize();
                    }
                    CopyFields(source, pair.Value, map);
                    receiver = pair.Value as ISerializationCallbackReceiver;
                    if (receiver != null)
                    {
                        receiver.OnAfterDeserialize();
                    }
                }
            }
            Transform rootTransform = rootClone._transform;
            if (setPose)
            {
                rootTransform.localPosition = position;
                rootTransform.localRotation = rotation;
            }
            if (parent != null)
            {
                if (setPose)
                {
                    rootTransform.SetParent(parent, true);
                }
                else
                {
                    rootTransform._parent = parent;
                    parent._children.Add(rootTransform);
                    if (worldPositionStays)
                    {
                        Transform src = sourceGo._transform;
                        rootTransform.position = src.position;
                        rootTransform.rotation = src.rotation;
                    }
                }
            }
            foreach (GameObject g in clones)
            {
                _sceneObjects.Add(g);
            }
            RefreshHierarchy(rootClone);
            if (sourceComponent != null)
            {
                Object mapped;
                if (map.TryGetValue(sourceComponent, out mapped))
                {
                    return mapped;
                }
                return null;
            }
            return rootClone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parentClone, Dictionary<Object, Object> map, List<GameObject> clones)
        {
            GameObject clone = new GameObject(true);
            clone.name = source.name;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.isStatic = source.isStatic;
            clone.hideFlags = source.hideFlags;
            clone._activeSelf = source._activeSelf;
            clone._isAsset = false;
            map[source] = clone;
            clones.Add(clone);
            foreach (Component c in source._components)
            {
                if (c._destroyed)
                {
                    continue;
                }
                Component cc = (Component)CreateCloneInstance(c);
                cc._gameObject = clone;
                clone._components.Add(cc);
                map[c] = cc;
                Transform t = cc as Transform;
                if (t != null)
                {
                    clone._transform = t;
                }
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null)
                {
                    _behaviours.Add(mb);
                }
            }
            if (clone._transform == null)
            {
                Transform t = new Transform();
                t._gameObject = clone;
                clone._components.Insert(0, t);
                clone._transform = t;
            }
            if (parentClone != null)
            {
                clone._transform._parent = parentClone;
                parentClone._children.Add(clone._transform);
            }
            foreach (Transform child in source._transform._children)
            {
                if (child._gameObject != null && !child._gameObject._destroyed)
                {
                    CloneHierarchy(child._gameObject, clone._transform, map, clones);
                }
            }
            return clone;
        }

        // Instantiate copies as Unity's serialisation does: a new instance (its constructor and field
        // initialisers run), then the serialised fields of the game's classes (public or [SerializeField], of a
        // serialisable type) are copied deeply, references to objects of the copied hierarchy pointing at their
        // copies; fields that Unity does not serialise keep the new instance's values. The stand-ins' own
        // component classes (UI, rendering, ...) are copied field by field (events and lists as new copies).
        private static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly _standInAssembly = typeof(EngineCore).Assembly;

        private static Object CreateCloneInstance(Object source)
        {
            if (source is Transform)
            {
                return source.ShallowClone();
            }
            Object clone = null;
            try
            {
                clone = (Object)Activator.CreateInstance(source.GetType(), true);
            }
            catch (Exception)
            {
                clone = null;
            }
            if (clone == null)
            {
                clone = source.ShallowClone();
            }
            clone.hideFlags = source.hideFlags;
            Behaviour sourceBehaviour = source as Behaviour;
            Behaviour cloneBehaviour = clone as Behaviour;
            if (sourceBehaviour != null && cloneBehaviour != null)
            {
                cloneBehaviour._enabled = sourceBehaviour._enabled;
            }
            return clone;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        private static FieldInfo[] GetCopyFields(Type type)
        {
            FieldInfo[] fields;
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out fields))
                {
                    return fields;
                }
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            lock (_fieldCache)
            {
                _fieldCache[type] = fields;
            }
            return fields;
        }

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, true);
        }

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object))
            {
                return false;
            }
            if (t.Assembly == _standInAssembly)
            {
                return true;
            }
            if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                return false;
            }
            return t.IsSerializable;
        }

        private static void CopyFields(Object source, Object clone, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in GetCopyFields(source.GetType()))
            {
                if (f.IsStatic || f.IsLiteral)
                {
                    continue;
                }
                bool standIn = f.DeclaringType.Assembly == _standInAssembly;
                if (!standIn && !IsSerializedField(f))
                {
                    continue;
                }
                object value = f.GetValue(source);
                f.SetValue(clone, CopyValue(value, map, 0, standIn));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool standIn)
        {
            if (value == null)
            {
                return null;
            }
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                if (map.TryGetValue(uo, out mapped))
                {
                    return mapped;
                }
                return value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            UnityEngine.Events.UnityEventBase ev = value as UnityEngine.Events.UnityEventBase;
            if (ev != null)
            {
                return ev.CloneWithListeners(map);
            }
            if (depth > 7)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1, standIn), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object o in source)
                {
                    copy.Add(CopyValue(o, map, depth + 1, standIn));
                }
                return copy;
            }
            if (standIn || t.Assembly == _standInAssembly)
            {
                return value;
            }
            if (!IsSerializableType(t, false) || t.IsValueType && IsPlainValue(t))
            {
                return value;
            }
            object target;
            try
            {
                target = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return value;
            }
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(value), map, depth + 1, false));
                    }
                }
            }
            return target;
        }

        private static bool IsPlainValue(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.FieldType.IsValueType)
                {
                    return false;
                }
            }
            return true;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                obj._destroyPending = true;
            }
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go, true);
                return;
            }
            Transform tr = obj as Transform;
            if (tr != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                if (c._gameObject != null)
                {
                    c._gameObject._components.Remove(c);
                }
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                CallMessage(so, "OnDisable");
                CallMessage(so, "OnDestroy");
                _scriptables.Remove(so);
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb._running)
                {
                    mb._running = false;
                    CallMessage(mb, "OnDisable");
                }
                if (mb._awoken)
                {
                    CallMessage(mb, "OnDestroy");
                }
                CoroutineScheduler.StopAll(mb);
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go._destroyed)
            {
                return;
            }
            // OnDisable for the whole hierarchy first, then OnDestroy, as Unity does.
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb._running)
                    {
                        mb._running = false;
                        CallMessage(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    DestroyComponent(c);
                }
                g._destroyed = true;
                _sceneObjects.Remove(g);
            }
            if (detach && go._transform._parent != null)
            {
                go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject != null)
                {
                    CollectHierarchy(child._gameObject, all);
                }
            }
        }

        private static void ProcessPendingDestroys()
        {
            if (_pendingDestroy.Count == 0)
            {
                return;
            }
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < _pendingDestroy.Count; i++)
            {
                if (_pendingDestroy[i].Value <= Time.time)
                {
                    due.Add(_pendingDestroy[i]);
                    _pendingDestroy.RemoveAt(i);
                    i--;
                }
            }
            foreach (KeyValuePair<Object, float> pair in due)
            {
                DestroyNow(pair.Key);
            }
        }

        // ---- frame ----

        internal static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);

            MonoBehaviour[] snapshot = _behaviours.ToArray();
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!mb._destroyed && mb._running && !mb._started)
                {
                    mb._started = true;
                    CallMessage(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!mb._destroyed && mb._running && mb._started)
                {
                    CallMessage(mb, "FixedUpdate");
                }
            }
            CoroutineScheduler.ResumeFixedUpdate();
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!mb._destroyed && mb._running && mb._started)
                {
                    CallMessage(mb, "Update");
                }
            }
            CoroutineScheduler.ResumeUpdate();
            AnimationPlayer.EndAsked();
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!mb._destroyed && mb._running && mb._started)
                {
                    CallMessage(mb, "LateUpdate");
                }
            }
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!mb._destroyed && mb._running && mb._started)
                {
                    CallMessage(mb, "OnGUI");
                }
            }
            CoroutineScheduler.ResumeEndOfFrame();
            ProcessPendingDestroys();
            Application.LoadSceneAtEndOfFrame();
            EngineLoop.AfterFrame();
        }

        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in _sceneObjects.ToArray())
            {
                if (!go._destroyed && !go._dontDestroyOnLoad && go._transform._parent == null)
                {
                    DestroyGameObject(go, true);
                }
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in _sceneObjects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null)
                {
                    DestroyGameObject(go, true);
                }
            }
            foreach (GameObject go in _sceneObjects.ToArray())
            {
                if (!go._destroyed)
                {
                    DestroyGameObject(go, true);
                }
            }
            AssetBundle.UnloadAllAssetBundles(true);
            _sceneObjects.Clear();
            _behaviours.Clear();
            _scriptables.Clear();
            _pendingDestroy.Clear();
            CoroutineScheduler.Clear();
            Time.ResetTime();
            Application.ResetState();
        }
    }
}
