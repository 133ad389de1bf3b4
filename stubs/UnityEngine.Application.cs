// Stand-in for the Unity engine (Application, Time, Debug, PlayerPrefs, Resources, TextAsset, Screen, SystemInfo,
// SceneManager): not the engine; plain stand-ins that let the game's code run outside Unity.
//
// Settings (environment variables, read each time a path is asked for; the folders are made on first use):
//   UNITY_CACHE_PATH       Application.temporaryCachePath   default <cwd>/unity-standin/cache
//   UNITY_PERSISTENT_PATH  Application.persistentDataPath   default <cwd>/unity-standin/persistent
//   UNITY_DATA_PATH        Application.dataPath             default <cwd>/unity-standin/data
//   Application.streamingAssetsPath = dataPath + "/StreamingAssets".
// Application.platform is RuntimePlatform.WindowsPlayer (a desktop player: isMobilePlatform and
// isConsolePlatform are false, isEditor is false).
// PlayerPrefs are kept in <persistentDataPath>/PlayerPrefs.json ({"ints":{},"floats":{},"strings":{}}),
// written on every change and on Save.
// Resources.Load looks in <dataPath>/Resources: a TextAsset from <path>.txt, .json, .bytes (also .xml, .csv);
// a ScriptableObject type T from <path>.json (made with CreateInstance and filled with Newtonsoft.Json,
// private [SerializeField] fields included); an untyped Load of a .json with a top-level "$type" naming a
// ScriptableObject class gives that object; a .json whose "$type" names a component class is a prefab (a
// GameObject asset with that component, its fields filled the same way) for an untyped, GameObject or component Load;
// in a prefab, a field's object whose "$type" names a component class (or UnityEngine.GameObject) is a part: a blank
// child of the object holding the field (named after it), carrying that component, filled alike; a GameObject field
// gets that child; a prefab once loaded is kept until Reset. Anything else: null.
// Debug.Log* write to Console.Out and raise Application.logMessageReceived.

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class Time
    {
        private static float _time;
        private static float _deltaTime;
        private static float _unscaledTime;
        private static float _unscaledDeltaTime;
        private static float _realtimeSinceStartup;
        private static int _frameCount;
        private static float _timeScale = 1f;
        private static float _levelLoadTime;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return _realtimeSinceStartup; } }
        public static int frameCount { get { return _frameCount; } }
        public static float smoothDeltaTime { get { return _deltaTime; } }
        public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
        public static float fixedTime { get { return _time; } }
        private static float _fixedDeltaTime = 0.02f;
        private static float _maximumDeltaTime = 0.3333333f;

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        public static float maximumDeltaTime
        {
            get { return _maximumDeltaTime; }
            set { _maximumDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            _frameCount++;
            _unscaledDeltaTime = dt;
            _unscaledTime += dt;
            _realtimeSinceStartup += dt;
            _deltaTime = dt * _timeScale;
            _time += _deltaTime;
        }

        internal static void MarkLevelLoad()
        {
            _levelLoadTime = _time;
        }

        internal static void ResetTime()
        {
            _time = 0f;
            _deltaTime = 0f;
            _unscaledTime = 0f;
            _unscaledDeltaTime = 0f;
            _realtimeSinceStartup = 0f;
            _frameCount = 0;
            _timeScale = 1f;
            _levelLoadTime = 0f;
        }
    }

    public static class Debug
    {
        private static readonly object _consoleLock = new object();

        [ThreadStatic]
        private static bool _inHandler;

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static bool developerConsoleVisible { get; set; }

        private static string Text(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            return message.ToString();
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning:
                    prefix = "Warning: ";
                    break;
                case LogType.Error:
                    prefix = "Error: ";
                    break;
                case LogType.Assert:
                    prefix = "Assert: ";
                    break;
                case LogType.Exception:
                    prefix = "Exception: ";
                    break;
                default:
                    prefix = string.Empty;
                    break;
            }
            lock (_consoleLock)
            {
                if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
                {
                    Console.Out.WriteLine(prefix + stackTrace);
                }
                else
                {
                    Console.Out.WriteLine(prefix + message);
                }
            }
            if (_inHandler)
            {
                return;
            }
            _inHandler = true;
            try
            {
                Application.RaiseLogMessage(message, stackTrace, type);
            }
            finally
            {
                _inHandler = false;
            }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message), null);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message), null);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                Write(LogType.Exception, "Null", string.Empty);
                return;
            }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogAssertion(object message)
        {
            Write(LogType.Assert, Text(message), null);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, Text(message), null);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, null);
            }
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                Write(LogType.Assert, string.Format(format, args), null);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        public static void Break()
        {
        }

        public static void ClearDeveloperConsole()
        {
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly object _lock = new object();
        private static LogCallback _logMessageReceived;
        private static LogCallback _logMessageReceivedThreaded;
        private static string _loadedLevelName = string.Empty;
        private static int _loadedLevel;
        private static string _pendingScene;
        private static AsyncOperation _pendingLoad;

        public static event LogCallback logMessageReceived
        {
            add
            {
                lock (_lock)
                {
                    _logMessageReceived += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _logMessageReceived -= value;
                }
            }
        }

        public static event LogCallback logMessageReceivedThreaded
        {
            add
            {
                lock (_lock)
                {
                    _logMessageReceivedThreaded += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _logMessageReceivedThreaded -= value;
                }
            }
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            lock (_lock)
            {
                _logMessageReceived = handler;
            }
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler;
            LogCallback threaded;
            lock (_lock)
            {
                handler = _logMessageReceived;
                threaded = _logMessageReceivedThreaded;
            }
            if (stackTrace == null && (handler != null || threaded != null))
            {
                stackTrace = Environment.StackTrace;
            }
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
            if (threaded != null)
            {
                threaded(condition, stackTrace, type);
            }
        }

        private static string SettingPath(string variable, string defaultLeaf)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "unity-standin"), defaultLeaf);
            }
            path = path.Replace('\\', '/');
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
            }
            return path;
        }

        public static string temporaryCachePath
        {
            get { return SettingPath("UNITY_CACHE_PATH", "cache"); }
        }

        public static string persistentDataPath
        {
            get { return SettingPath("UNITY_PERSISTENT_PATH", "persistent"); }
        }

        public static string dataPath
        {
            get { return SettingPath("UNITY_DATA_PATH", "data"); }
        }

        public static string streamingAssetsPath
        {
            get
            {
                string path = dataPath + "/StreamingAssets";
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                }
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static bool isConsolePlatform
        {
            get { return false; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isFocused
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string unityVersion
        {
            get { return "5.6.0f3"; }
        }

        public static string productName
        {
            get { return "Rabbids"; }
        }

        public static string companyName
        {
            get { return "unity-standin"; }
        }

        public static string identifier
        {
            get { return "com.unity.standin"; }
        }

        public static string bundleIdentifier
        {
            get { return identifier; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; }

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            lock (_lock)
            {
                Console.Out.WriteLine("Application.OpenURL: " + url);
            }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            Console.Out.WriteLine("Application.Quit");
        }

        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
        }

        public static int loadedLevel
        {
            get { return _loadedLevel; }
        }

        public static void LoadLevel(string name)
        {
            RequestScene(name);
        }

        public static void LoadLevel(int index)
        {
            RequestScene(index.ToString());
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return RequestScene(levelName);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return LoadLevelAsync(index.ToString());
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return LoadLevelAsync(levelName);
        }

        // The scene is loaded at the end of the frame (LoadSceneAtEndOfFrame).
        internal static AsyncOperation RequestScene(string name)
        {
            EngineLoop.RequestedScene = name;
            _pendingScene = name;
            _pendingLoad = new AsyncOperation();
            Console.Out.WriteLine("Application: scene requested: " + name);
            return _pendingLoad;
        }

        // As the engine: every object of the current scene that is not kept (DontDestroyOnLoad) goes, then the asked
        // scene's objects are built by its scene builder (EngineLoop.Scenes) and the load's operation completes.
        internal static void LoadSceneAtEndOfFrame()
        {
            string name = _pendingScene;
            AsyncOperation load = _pendingLoad;
            if (name == null)
            {
                return;
            }
            _pendingScene = null;
            _pendingLoad = null;
            Action build;
            if (!EngineLoop.Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            EngineCore.DestroySceneObjects();
            _loadedLevelName = name;
            Time.MarkLevelLoad();
            build();
            load.SetDone();
        }

        internal static void ResetState()
        {
            _pendingScene = null;
            _pendingLoad = null;
            _loadedLevelName = string.Empty;
            _loadedLevel = 0;
        }
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static readonly object _lock = new object();
        private static Store _store;
        private static string _storePath;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Current()
        {
            string path = FilePath;
            if (_store == null || _storePath != path)
            {
                _storePath = path;
                _store = null;
                if (File.Exists(path))
                {
                    try
                    {
                        _store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                    }
                    catch (Exception e)
                    {
                        Console.Out.WriteLine("PlayerPrefs: cannot read " + path + ": " + e.Message);
                    }
                }
                if (_store == null)
                {
                    _store = new Store();
                }
                if (_store.ints == null)
                {
                    _store.ints = new Dictionary<string, int>();
                }
                if (_store.floats == null)
                {
                    _store.floats = new Dictionary<string, float>();
                }
                if (_store.strings == null)
                {
                    _store.strings = new Dictionary<string, string>();
                }
            }
            return _store;
        }

        private static void Write()
        {
            File.WriteAllText(_storePath, JsonConvert.SerializeObject(_store, Formatting.Indented));
        }

        private static void RemoveEverywhere(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (_lock)
            {
                Store s = Current();
                RemoveEverywhere(s, key);
                s.ints[key] = value;
                Write();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (_lock)
            {
                int value;
                return Current().ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (_lock)
            {
                Store s = Current();
                RemoveEverywhere(s, key);
                s.floats[key] = value;
                Write();
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (_lock)
            {
                float value;
                return Current().floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_lock)
            {
                Store s = Current();
                RemoveEverywhere(s, key);
                s.strings[key] = value;
                Write();
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (_lock)
            {
                string value;
                return Current().strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                Store s = Current();
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                Store s = Current();
                RemoveEverywhere(s, key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Current();
                _store = new Store();
                Write();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Current();
                Write();
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        private string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
            _bytes = Encoding.UTF8.GetBytes(_text);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                if (_text == null)
                {
                    _text = DecodeText(_bytes);
                }
                return _text;
            }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        internal static string DecodeText(byte[] bytes)
        {
            if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
            {
                return Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object _asset;

        public Object asset
        {
            get { return _asset; }
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = new string[] { ".txt", ".json", ".bytes", ".xml", ".csv" };
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset)
        {
            lock (_registered)
            {
                _registered[Normalize(path)] = asset;
            }
        }

        internal static void ClearRegistered()
        {
            lock (_registered)
            {
                _registered.Clear();
            }
        }

        private static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static string Root
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            Object registered;
            lock (_registered)
            {
                _registered.TryGetValue(key, out registered);
            }
            if (registered != null)
            {
                if (systemTypeInstance.IsInstanceOfType(registered))
                {
                    return registered;
                }
                GameObject go = registered as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return go.GetComponent(systemTypeInstance);
                }
                return null;
            }
            string basePath = Path.Combine(Root, key);
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = TryLoadPrefab(basePath + ".json", key);
                if (prefab != null)
                {
                    if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                    {
                        return prefab.GetComponent(systemTypeInstance);
                    }
                    return prefab;
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                string jsonPath = basePath + ".json";
                if (!File.Exists(jsonPath))
                {
                    return null;
                }
                return LoadScriptable(systemTypeInstance, File.ReadAllText(jsonPath), key);
            }
            if (systemTypeInstance == typeof(Object) || typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
            {
                foreach (string ext in TextExtensions)
                {
                    string file = basePath + ext;
                    if (File.Exists(file))
                    {
                        if (systemTypeInstance == typeof(Object) && ext == ".json")
                        {
                            ScriptableObject typed = TryLoadTypedScriptable(File.ReadAllText(file), key);
                            if (typed != null)
                            {
                                return typed;
                            }
                        }
                        return new TextAsset(Path.GetFileName(key), File.ReadAllBytes(file));
                    }
                }
            }
            return null;
        }

        // A prefab: a .json whose top-level "$type" names a component class gives a GameObject asset carrying that
        // component, its serialized fields filled from the other keys (OnAfterDeserialize called as Unity does).
        // The same path gives the same prefab until the engine is reset.
        private static GameObject TryLoadPrefab(string jsonPath, string key)
        {
            if (!File.Exists(jsonPath))
            {
                return null;
            }
            JObject obj;
            try
            {
                obj = JToken.Parse(File.ReadAllText(jsonPath)) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
            JToken typeToken = obj == null ? null : obj["$type"];
            if (typeToken == null || typeToken.Type != JTokenType.String)
            {
                return null;
            }
            Type type = EngineCore.FindType((string)typeToken);
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            GameObject prefab = GameObject.CreateAsset(Path.GetFileName(key));
            Component component = prefab.GetComponent(type);
            if (component == null)
            {
                component = prefab.AddComponent(type);
            }
            obj.Remove("$type");
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new UnitySerializationContractResolver();
            settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
            settings.Converters.Add(new PrefabPartConverter(prefab));
            JsonConvert.PopulateObject(obj.ToString(), component, settings);
            ISerializationCallbackReceiver receiver = component as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnAfterDeserialize();
            }
            Register(key, prefab);
            return prefab;
        }

        private static ScriptableObject TryLoadTypedScriptable(string json, string key)
        {
            JObject obj;
            try
            {
                obj = JToken.Parse(json) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
            if (obj == null)
            {
                return null;
            }
            JToken typeToken = obj["$type"];
            if (typeToken == null || typeToken.Type != JTokenType.String)
            {
                return null;
            }
            Type type = EngineCore.FindType((string)typeToken);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            return LoadScriptable(type, json, key);
        }

        internal static ScriptableObject LoadScriptable(Type type, string json, string key)
        {
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            JObject obj = JObject.Parse(json);
            obj.Remove("$type");
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new UnitySerializationContractResolver();
            settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
            JsonConvert.PopulateObject(obj.ToString(), so, settings);
            so.name = Path.GetFileName(key);
            return so;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Root, Normalize(path));
            if (!Directory.Exists(dir))
            {
                return list.ToArray();
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                string rel = Normalize(path) + "/" + Path.GetFileNameWithoutExtension(file);
                Object o = Load(rel, systemTypeInstance);
                if (o != null)
                {
                    list.Add(o);
                }
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request._asset = Load(path, type);
            request.CompleteNextFrame();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.CompleteNextFrame();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    // A prefab's part (see Resources.Load): a blank child of the object holding the field, named after the field, its
    // fields filled alike.
    internal sealed class PrefabPartConverter : JsonConverter
    {
        private GameObject _owner;

        public PrefabPartConverter(GameObject owner)
        {
            _owner = owner;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject obj = JObject.Load(reader);
            Type type = EngineCore.FindType((string)obj["$type"] ?? objectType.FullName) ?? objectType;
            obj.Remove("$type");
            string fieldName = reader.Path.Substring(reader.Path.LastIndexOf('.') + 1);
            int index = fieldName.IndexOf('[');
            GameObject child = GameObject.CreateAsset(index < 0 ? fieldName : fieldName.Substring(0, index));
            child.AddComponent(typeof(RectTransform));
            child.transform.SetParent(_owner.transform, false);
            if (type == typeof(GameObject))
            {
                return child;
            }
            Component part = child.GetComponent(type) ?? child.AddComponent(type);
            if (obj.HasValues)
            {
                GameObject owner = _owner;
                _owner = child;
                serializer.Populate(obj.CreateReader(), part);
                _owner = owner;
            }
            return objectType == typeof(GameObject) ? (object)child : part;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    // Unity's serialisation rules for Newtonsoft: public fields and private fields with [SerializeField].
    internal sealed class UnitySerializationContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        members.Add(f);
                    }
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    public static class Screen
    {
        private static int _width = 1920;
        private static int _height = 1080;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static float dpi
        {
            get { return 96f; }
        }

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; }

        public static int sleepTimeout { get; set; }

        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Unity stand-in desktop"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string deviceUniqueIdentifier
        {
            get { return "unity-standin-" + Environment.MachineName.ToLowerInvariant(); }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static int systemMemorySize
        {
            get { return 8192; }
        }

        public static int graphicsMemorySize
        {
            get { return 1024; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string graphicsDeviceName
        {
            get { return "stand-in"; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name ?? string.Empty; }
        }

        public bool isLoaded
        {
            get { return true; }
        }

        public bool IsValid()
        {
            return _name != null;
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Application.loadedLevelName);
        }

        public static void LoadScene(string sceneName)
        {
            Application.RequestScene(sceneName);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Application.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Application.LoadLevelAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Application.LoadLevelAsync(sceneName);
        }
    }
}
