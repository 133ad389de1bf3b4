// Stand-in for the Unity engine (AssetBundle, AssetBundleManifest, WWW): not the engine; the game's asset
// bundles are blank placeholder files (the art is missing) in a plain format of the stand-in's own:
//
//   a bundle file is JSON text   {"assets":["name",...], "texts":{"name":"text",...},
//                                 "components":{"name":["ComponentType",...],...}, "values":{"name/field":value,...},
//                                 "types":{"name":"AssetType",...}, "animations":{"name":{"state":["Event",...]},...},
//                                 "listeners":{"name/part":["Component.Method",...]}}
//       (all keys optional; an empty or blank file is a bundle with no list, which means "any name";
//       "components" names, by full or simple class name, the components that the placeholder of that
//       asset carries, added without lifecycle calls, their fields left blank but for references to the
//       prefab's own parts (a GameObject, Transform or component field), wired to blank child objects, which
//       carry the components named under "asset/field" (e.g. "LoadingScreen/_runningRabbid"); a field named "...Prefab" holds
//       a prefab: its part is a blank asset of its own, not a child (Instantiate leaves it out); a part of the game's own
//       classes wired alike, a few levels deep ("asset/field/field"), so are the fields of a serialisable class
//       ("asset/classField/field"), a list or array of parts with one element for each
//       "asset/field/0", "asset/field/1"... named, and an engine component's reference property where "components"
//       names it ("asset/field/content": a ScrollRect's content); "values" sets a serialised field of a placeholder's
//       component or part ("asset/field", "asset/part/field": a number, a flag, an enum value's name; "asset/part/m_IsActive":
//       false, a part saved inactive; "asset/part/m_Father": a name, a part held under a blank object of that name), or
//       an engine component's property ("asset/loop": a ParticleSystem's; "asset/part/anchoredPosition": a part's
//       RectTransform's); "types" names the type of an asset that is
//       not a GameObject (a Material, Texture2D, Sprite...), a name may hold one '*' that stands for any text, e.g.
//       "*_Mini"); "animations" gives the Animator or Animation of an asset or part the
//       events of its clips: for each trigger or state (a bool or "integer=value" parameter, a legacy clip, "" for
//       its default one), the methods that its clip's events call on the object when it has played; "listeners" gives
//       a part's Button the persistent listeners that the prefab holds (a method of a component of the asset's root).
//   the platform manifest bundle (the bundle named like its folder, e.g. "Windows") is
//       {"manifest":{"bundle":["direct dependency",...],...}, "hashes":{"bundle":"32 hex digits",...}}
//       ("hashes" optional); LoadAsset<AssetBundleManifest>("AssetBundleManifest") returns the manifest.
//   Any other content (not JSON) is not an asset bundle: LoadFromFile/LoadFromMemory/WWW.assetBundle give null.
//
// LoadAsset(name, type) of a listed name (or any name when there is no list; names match case-insensitively,
// by full name or by file name without extension) gives: for a name in "types", a blank instance of that type
// (for an untyped load or a type it derives from; null for another type); else for GameObject (or an untyped load) a blank
// GameObject placeholder named after the asset, with a RectTransform, outside the scene (it gets no Awake
// until instantiated); for a Component type the placeholder with that component added; for a TextAsset the
// text of "texts"; for a ScriptableObject a new instance; for another type a new blank instance where a
// parameterless constructor exists, else null. A name not in the list gives null. The same name and type
// give the same object until the bundle is unloaded. As in Unity, a bundle with the same name cannot be
// loaded twice at once (the second load logs an error and gives null).
//
// WWW: http(s) over System.Net.Http (the request starts at once, in the background; isDone turns true when
// the answer is in), file:// and plain paths read from disk at once. error is null on success, else the
// HTTP status line ("404 Not Found") or the failure's message.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> _dependencies = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string> _hashes = new Dictionary<string, string>();

        internal AssetBundleManifest(JObject manifest, JObject hashes)
        {
            name = "AssetBundleManifest";
            if (manifest != null)
            {
                foreach (KeyValuePair<string, JToken> pair in manifest)
                {
                    List<string> deps = new List<string>();
                    JArray array = pair.Value as JArray;
                    if (array != null)
                    {
                        foreach (JToken t in array)
                        {
                            deps.Add((string)t);
                        }
                    }
                    _dependencies[pair.Key] = deps.ToArray();
                }
            }
            if (hashes != null)
            {
                foreach (KeyValuePair<string, JToken> pair in hashes)
                {
                    _hashes[pair.Key] = (string)pair.Value;
                }
            }
        }

        public string[] GetAllAssetBundles()
        {
            List<string> names = new List<string>(_dependencies.Keys);
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }

        public string[] GetAllAssetBundlesWithVariant()
        {
            return new string[0];
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            string[] deps;
            if (assetBundleName != null && _dependencies.TryGetValue(assetBundleName, out deps))
            {
                return (string[])deps.Clone();
            }
            return new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            Queue<string> pending = new Queue<string>();
            pending.Enqueue(assetBundleName);
            while (pending.Count > 0)
            {
                foreach (string dep in GetDirectDependencies(pending.Dequeue()))
                {
                    if (dep != assetBundleName && !result.Contains(dep))
                    {
                        result.Add(dep);
                        pending.Enqueue(dep);
                    }
                }
            }
            return result.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string hash;
            if (assetBundleName != null && _hashes.TryGetValue(assetBundleName, out hash))
            {
                return Hash128.Parse(hash);
            }
            if (assetBundleName != null && _dependencies.ContainsKey(assetBundleName))
            {
                return Hash128.Compute(assetBundleName);
            }
            return new Hash128();
        }
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

        private readonly List<string> _assetNames;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly AssetBundleManifest _manifest;
        private readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private readonly Dictionary<string, List<string>> _components = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JToken> _values = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, string[]>> _animations = new Dictionary<string, Dictionary<string, string[]>>(StringComparer.OrdinalIgnoreCase);
        private JObject _listeners;
        private bool _unloaded;

        private AssetBundle(string bundleName, List<string> assetNames, JObject texts, AssetBundleManifest manifest, JObject components, JObject types, JObject values, JObject animations)
        {
            name = bundleName;
            _assetNames = assetNames;
            _manifest = manifest;
            if (animations != null)
            {
                foreach (KeyValuePair<string, JToken> pair in animations)
                {
                    _animations[pair.Key] = pair.Value.ToObject<Dictionary<string, string[]>>();
                }
            }
            if (values != null)
            {
                foreach (KeyValuePair<string, JToken> pair in values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
            if (types != null)
            {
                foreach (KeyValuePair<string, JToken> pair in types)
                {
                    _types[pair.Key] = (string)pair.Value;
                }
            }
            if (components != null)
            {
                foreach (KeyValuePair<string, JToken> pair in components)
                {
                    List<string> typeNames = new List<string>();
                    JArray array = pair.Value as JArray;
                    if (array != null)
                    {
                        foreach (JToken t in array)
                        {
                            typeNames.Add((string)t);
                        }
                    }
                    _components[pair.Key] = typeNames;
                }
            }
            if (texts != null)
            {
                foreach (KeyValuePair<string, JToken> pair in texts)
                {
                    _texts[pair.Key] = (string)pair.Value;
                }
            }
        }

        public Object mainAsset
        {
            get { return null; }
        }

        public bool isStreamedSceneAssetBundle
        {
            get { return false; }
        }

        internal static AssetBundle Parse(string bundleName, byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            string text = TextAsset.DecodeText(data);
            JObject root;
            if (text.Trim().Length == 0)
            {
                root = new JObject();
            }
            else
            {
                try
                {
                    root = JToken.Parse(text) as JObject;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    root = null;
                }
            }
            if (root == null)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + bundleName + "'.");
                return null;
            }
            lock (_loaded)
            {
                AssetBundle existing;
                if (_loaded.TryGetValue(bundleName, out existing) && !existing._unloaded)
                {
                    Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                List<string> names = null;
                JArray assets = root["assets"] as JArray;
                if (assets != null)
                {
                    names = new List<string>();
                    foreach (JToken t in assets)
                    {
                        names.Add((string)t);
                    }
                }
                AssetBundleManifest manifest = null;
                JObject manifestObject = root["manifest"] as JObject;
                if (manifestObject != null)
                {
                    manifest = new AssetBundleManifest(manifestObject, root["hashes"] as JObject);
                }
                AssetBundle bundle = new AssetBundle(bundleName, names, root["texts"] as JObject, manifest, root["components"] as JObject, root["types"] as JObject, root["values"] as JObject, root["animations"] as JObject);
                bundle._listeners = root["listeners"] as JObject;
                _loaded[bundleName] = bundle;
                return bundle;
            }
        }

        internal static string BundleNameFromPath(string path)
        {
            string p = (path ?? string.Empty).Replace('\\', '/');
            int query = p.IndexOf('?');
            if (query >= 0)
            {
                p = p.Substring(0, query);
            }
            return Path.GetFileName(p.TrimEnd('/'));
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return LoadFromFile(path, 0u, 0ul);
        }

        public static AssetBundle LoadFromFile(string path, uint crc)
        {
            return LoadFromFile(path, crc, 0ul);
        }

        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (path == null || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            byte[] data = File.ReadAllBytes(path);
            if (offset > 0 && offset < (ulong)data.Length)
            {
                byte[] rest = new byte[data.Length - (int)offset];
                Array.Copy(data, (int)offset, rest, 0, rest.Length);
                data = rest;
            }
            return Parse(BundleNameFromPath(path), data);
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return LoadFromMemory(binary, 0u);
        }

        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            return Parse("memory-" + Hash128.Compute(Convert.ToBase64String(binary ?? new byte[0])).ToString(), binary);
        }

        public static AssetBundle[] GetAllLoadedAssetBundles()
        {
            lock (_loaded)
            {
                List<AssetBundle> list = new List<AssetBundle>();
                foreach (AssetBundle b in _loaded.Values)
                {
                    if (!b._unloaded)
                    {
                        list.Add(b);
                    }
                }
                return list.ToArray();
            }
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in GetAllLoadedAssetBundles())
            {
                b.Unload(unloadAllObjects);
            }
        }

        private string FindListedName(string assetName)
        {
            if (assetName == null)
            {
                return null;
            }
            if (_manifest != null)
            {
                return null;
            }
            if (_assetNames == null)
            {
                return assetName;
            }
            foreach (string n in _assetNames)
            {
                if (string.Equals(n, assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(n), assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(n), Path.GetFileNameWithoutExtension(assetName), StringComparison.OrdinalIgnoreCase))
                {
                    return n;
                }
            }
            return null;
        }

        public bool Contains(string assetName)
        {
            if (_manifest != null)
            {
                return string.Equals(assetName, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase);
            }
            return _texts.ContainsKey(assetName ?? string.Empty) || FindListedName(assetName) != null;
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            if (_manifest != null)
            {
                names.Add("assetbundlemanifest");
                return names.ToArray();
            }
            if (_assetNames != null)
            {
                foreach (string n in _assetNames)
                {
                    names.Add(n.ToLowerInvariant());
                }
            }
            foreach (string n in _texts.Keys)
            {
                if (!names.Contains(n.ToLowerInvariant()))
                {
                    names.Add(n.ToLowerInvariant());
                }
            }
            return names.ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_unloaded)
            {
                Debug.LogError("AssetBundle '" + this.name + "' was unloaded.");
                return null;
            }
            if (name == null)
            {
                throw new NullReferenceException("The input asset name cannot be null.");
            }
            if (type == null)
            {
                type = typeof(Object);
            }
            if (_manifest != null)
            {
                if (string.Equals(name, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(typeof(AssetBundleManifest)))
                {
                    return _manifest;
                }
                return null;
            }
            string text;
            if ((type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)) && _texts.TryGetValue(name, out text))
            {
                return Cached(name, typeof(TextAsset), delegate
                {
                    TextAsset asset = new TextAsset(text);
                    asset.name = name;
                    return asset;
                });
            }
            string listed = FindListedName(name);
            if (listed == null)
            {
                return null;
            }
            string assetName = Path.GetFileNameWithoutExtension(listed);
            Type declared = DeclaredType(assetName);
            if (declared != null)
            {
                if (type != typeof(Object) && !type.IsAssignableFrom(declared))
                {
                    return null;
                }
                return Cached(listed, declared, delegate
                {
                    Object o = BlankAsset(declared);
                    if (o != null)
                    {
                        o.name = assetName;
                    }
                    return o;
                });
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return Placeholder(listed, assetName);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Placeholder(listed, assetName);
                Component c = go.GetComponent(type);
                if (c == null && !type.IsAbstract && !type.IsInterface)
                {
                    c = go.AddComponent(type);
                }
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                return Cached(listed, type, delegate
                {
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    so.name = assetName;
                    return so;
                });
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Cached(listed, type, delegate
                {
                    Object o = (Object)Activator.CreateInstance(type);
                    o.name = assetName;
                    return o;
                });
            }
            return null;
        }

        // The type "types" gives an asset (by its name, or by a name with one '*'), null when none.
        private Type DeclaredType(string assetName)
        {
            string typeName;
            if (!_types.TryGetValue(assetName, out typeName))
            {
                foreach (KeyValuePair<string, string> pair in _types)
                {
                    int star = pair.Key.IndexOf('*');
                    if (star >= 0 && assetName.Length >= pair.Key.Length - 1
                        && assetName.StartsWith(pair.Key.Substring(0, star), StringComparison.OrdinalIgnoreCase)
                        && assetName.EndsWith(pair.Key.Substring(star + 1), StringComparison.OrdinalIgnoreCase))
                    {
                        typeName = pair.Value;
                        break;
                    }
                }
            }
            if (typeName == null)
            {
                return null;
            }
            Type type = EngineCore.FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogWarning("AssetBundle '" + this.name + "': no asset type " + typeName + " for " + assetName);
                return null;
            }
            return type;
        }

        // A blank instance: a ScriptableObject made as Unity makes one, else the first public constructor that takes
        // default values (fewest parameters first).
        private static Object BlankAsset(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            List<ConstructorInfo> constructors = new List<ConstructorInfo>(type.GetConstructors());
            constructors.Sort(delegate (ConstructorInfo a, ConstructorInfo b) { return a.GetParameters().Length.CompareTo(b.GetParameters().Length); });
            foreach (ConstructorInfo constructor in constructors)
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    args[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                }
                try
                {
                    return (Object)constructor.Invoke(args);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return null;
        }

        private Object Cached(string key, Type type, Func<Object> create)
        {
            string cacheKey = key.ToLowerInvariant() + "|" + type.FullName;
            Object o;
            if (_cache.TryGetValue(cacheKey, out o) && o != null)
            {
                return o;
            }
            o = create();
            _cache[cacheKey] = o;
            return o;
        }

        private GameObject Placeholder(string listed, string assetName)
        {
            return (GameObject)Cached(listed, typeof(GameObject), delegate
            {
                GameObject go = GameObject.CreateAsset(assetName);
                go.AddComponent(typeof(RectTransform));
                List<string> typeNames;
                if (_components.TryGetValue(listed, out typeNames) || _components.TryGetValue(assetName, out typeNames))
                {
                    AddComponents(go, assetName, typeNames);
                }
                AddListeners(go, assetName);
                return go;
            });
        }

        private void AddComponents(GameObject go, string assetName, List<string> typeNames)
        {
            foreach (string typeName in typeNames)
            {
                Type componentType = EngineCore.FindType(typeName);
                if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                {
                    Debug.LogWarning("AssetBundle '" + this.name + "': no component type " + typeName + " for " + assetName);
                    continue;
                }
                Component added = go.AddComponent(componentType);
                SetClipEvents(added, assetName);
                WireBlankReferences(go, added, assetName, 0);
            }
        }

        private void AddListeners(GameObject go, string assetName)
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (KeyValuePair<string, JToken> pair in _listeners)
            {
                if (!pair.Key.StartsWith(assetName + "/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Transform part = go.transform;
                foreach (string child in pair.Key.Substring(assetName.Length + 1).Split('/'))
                {
                    part = part != null ? part.Find(child) : null;
                }
                UI.Button button = part != null ? part.GetComponent<UI.Button>() : null;
                if (button == null)
                {
                    Debug.LogWarning("AssetBundle '" + this.name + "': no button " + pair.Key);
                    continue;
                }
                foreach (JToken call in (JArray)pair.Value)
                {
                    string[] target = ((string)call).Split('.');
                    Type type = EngineCore.FindType(target[0]);
                    button.onClick.AddPersistentListener(type != null ? go.GetComponent(type) : null, target[1]);
                }
            }
        }

        private void SetClipEvents(Component component, string assetName)
        {
            Dictionary<string, string[]> clipEvents;
            if (!_animations.TryGetValue(assetName, out clipEvents))
            {
                return;
            }
            if (component is Animator)
            {
                ((Animator)component).SetClipEvents(clipEvents);
            }
            else if (component is Animation)
            {
                ((Animation)component).SetClipEvents(clipEvents);
            }
        }

        // The prefab's references to its own parts (a GameObject, a Transform or a component in a serialised field)
        // are wired to blank child objects of that kind, so that the placeholder's code finds them; such a part
        // carries the components that "components" names under "asset/field", and a part of the game's own classes
        // has its references wired alike, down to MaxPartDepth levels below the asset or a part that "components" names.
        private const int MaxPartDepth = 6;

        private void WireBlankReferences(GameObject go, object target, string assetName, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    Type fieldType = field.FieldType;
                    string partName = assetName + "/" + field.Name;
                    JToken value;
                    if (serialized && _values.TryGetValue(partName, out value))
                    {
                        field.SetValue(target, value.ToObject(fieldType));
                        continue;
                    }
                    object current = serialized ? field.GetValue(target) : null;
                    if (current != null && fieldType.IsClass && !fieldType.IsArray && !fieldType.IsGenericType && fieldType.IsSerializable && !(current is Object) && !(current is Delegate)
                        && fieldType.Assembly != typeof(AssetBundle).Assembly && fieldType.Assembly != typeof(object).Assembly && depth + 1 < MaxPartDepth)
                    {
                        // a serialisable class's parts ("asset/classField/field"), under a blank child named after the field
                        GameObject group = GameObject.CreateAsset(field.Name);
                        group.AddComponent(typeof(RectTransform));
                        group.transform.SetParent(go.transform, false);
                        WireBlankReferences(group, current, partName, depth + 1);
                        continue;
                    }
                    Type elementType = fieldType.IsArray ? fieldType.GetElementType()
                        : fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? fieldType.GetGenericArguments()[0] : null;
                    if (serialized && elementType != null && (IsPartType(elementType) || typeof(Component).IsAssignableFrom(elementType)) && _components.ContainsKey(partName + "/0"))
                    {
                        // a list of parts (of an abstract type too): one element for each "asset/field/0", "asset/field/1"... that "components" names
                        System.Collections.IList parts = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                        for (int i = 0; _components.ContainsKey(partName + "/" + i); i++)
                        {
                            parts.Add(MakePart(go, field.Name + i, partName + "/" + i, elementType, depth));
                        }
                        if (fieldType.IsArray)
                        {
                            Array array = Array.CreateInstance(elementType, parts.Count);
                            parts.CopyTo(array, 0);
                            field.SetValue(target, array);
                        }
                        else
                        {
                            field.SetValue(target, parts);
                        }
                        continue;
                    }
                    if (!serialized || current != null || !IsPartType(fieldType))
                    {
                        continue;
                    }
                    field.SetValue(target, MakePart(field.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) ? null : go, field.Name, partName, fieldType, depth));
                }
            }
            if (target.GetType().Assembly == typeof(AssetBundle).Assembly)
            {
                // an engine component's serialised reference (ScrollRect.content, Canvas.worldCamera...) where "components"
                // names that part ("asset/field/property")
                foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    JToken propertyValue;
                    if (property.CanWrite && property.GetIndexParameters().Length == 0 && _values.TryGetValue(assetName + "/" + property.Name, out propertyValue))
                    {
                        property.SetValue(target, propertyValue.ToObject(property.PropertyType), null);
                    }
                    else if (property.CanWrite && property.GetIndexParameters().Length == 0 && IsPartType(property.PropertyType)
                        && _components.ContainsKey(assetName + "/" + property.Name) && property.GetValue(target, null) == null)
                    {
                        property.SetValue(target, MakePart(go, property.Name, assetName + "/" + property.Name, property.PropertyType, depth), null);
                    }
                }
            }
        }

        private static bool IsPartType(Type type)
        {
            return !type.IsAbstract && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
        }

        // A blank child of the placeholder that carries the components named under its part name, and the part of the
        // given type on it (the child itself for a GameObject); with no placeholder given (a field that holds a prefab),
        // a blank asset of its own, outside the placeholder's hierarchy.
        private Object MakePart(GameObject go, string childName, string partName, Type partType, int depth)
        {
            GameObject child = GameObject.CreateAsset(childName);
            // its RectTransform's serialised values ("asset/part/anchoredPosition")
            WireBlankReferences(child, child.AddComponent(typeof(RectTransform)), partName, depth);
            JToken father;
            if (go != null && _values.TryGetValue(partName + "/m_Father", out father))
            {
                // a part that the prefab holds under a blank object of its own ("asset/part/m_Father": its name)
                Transform holder = go.transform.Find((string)father);
                if (holder == null)
                {
                    holder = GameObject.CreateAsset((string)father).AddComponent<RectTransform>();
                    holder.SetParent(go.transform, false);
                }
                child.transform.SetParent(holder, false);
            }
            else if (go != null)
            {
                child.transform.SetParent(go.transform, false);
            }
            JToken active;
            if (_values.TryGetValue(partName + "/m_IsActive", out active))
            {
                child.SetActive((bool)active);
            }
            List<string> partTypes;
            if (_components.TryGetValue(partName, out partTypes))
            {
                AddComponents(child, partName, partTypes);
            }
            if (partType == typeof(GameObject))
            {
                return child;
            }
            Component part = child.GetComponent(partType);
            if (part == null)
            {
                part = child.AddComponent(partType);
                SetClipEvents(part, partName);
                if (part is MonoBehaviour && partType.Assembly != typeof(AssetBundle).Assembly && depth + 1 < MaxPartDepth)
                {
                    WireBlankReferences(child, part, partName, depth + 1);
                }
            }
            return part;
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAllAssets(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> result = new List<Object>();
            if (_unloaded)
            {
                return result.ToArray();
            }
            if (_manifest != null)
            {
                if (type.IsAssignableFrom(typeof(AssetBundleManifest)))
                {
                    result.Add(_manifest);
                }
                return result.ToArray();
            }
            if (_assetNames != null)
            {
                foreach (string n in _assetNames)
                {
                    Object o = LoadAsset(n, type);
                    if (o != null)
                    {
                        result.Add(o);
                    }
                }
            }
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
            {
                foreach (string n in _texts.Keys)
                {
                    Object o = LoadAsset(n, typeof(TextAsset));
                    if (o != null && !result.Contains(o))
                    {
                        result.Add(o);
                    }
                }
            }
            return result.ToArray();
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Object asset = LoadAsset(name, type);
            request._allAssets = asset != null ? new Object[] { asset } : new Object[0];
            request.CompleteNextFrame();
            return request;
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request._allAssets = LoadAllAssets();
            request.CompleteNextFrame();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_unloaded)
            {
                return;
            }
            _unloaded = true;
            lock (_loaded)
            {
                AssetBundle current;
                if (_loaded.TryGetValue(name, out current) && ReferenceEquals(current, this))
                {
                    _loaded.Remove(name);
                }
            }
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in _cache.Values)
                {
                    if (o != null)
                    {
                        DestroyImmediate(o, true);
                    }
                }
            }
            _cache.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] _allAssets = new Object[0];

        public Object asset
        {
            get { return _allAssets.Length > 0 ? _allAssets[0] : null; }
        }

        public Object[] allAssets
        {
            get { return _allAssets; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle _assetBundle;

        public AssetBundle assetBundle
        {
            get { return _assetBundle; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly object _lock = new object();
        private readonly string _url;
        private volatile bool _isDone;
        private byte[] _bytes;
        private string _error;
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
        private AssetBundle _assetBundle;
        private bool _assetBundleRead;
        private bool _disposed;

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Begin(postData, headers);
        }

        public string url
        {
            get { return _url; }
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }

        public float uploadProgress
        {
            get { return _isDone ? 1f : 0f; }
        }

        public int bytesDownloaded
        {
            get
            {
                byte[] b = _bytes;
                return b != null ? b.Length : 0;
            }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        public string error
        {
            get
            {
                lock (_lock)
                {
                    return _error;
                }
            }
        }

        public byte[] bytes
        {
            get
            {
                lock (_lock)
                {
                    return _bytes ?? new byte[0];
                }
            }
        }

        public string text
        {
            get { return TextAsset.DecodeText(bytes); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                lock (_lock)
                {
                    return new Dictionary<string, string>(_responseHeaders);
                }
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!_isDone || _error != null)
                {
                    return null;
                }
                if (!_assetBundleRead)
                {
                    _assetBundleRead = true;
                    _assetBundle = AssetBundle.Parse(AssetBundle.BundleNameFromPath(_url), bytes);
                }
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s ?? string.Empty);
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s ?? string.Empty);
        }

        internal static string LocalPath(string url)
        {
            string path = url;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(5);
                if (Path.DirectorySeparatorChar == '/')
                {
                    path = "/" + path.TrimStart('/');
                }
                else
                {
                    path = path.TrimStart('/');
                }
                path = Uri.UnescapeDataString(path);
            }
            return path;
        }

        private void Begin(byte[] postData, Dictionary<string, string> headers)
        {
            string u = _url ?? string.Empty;
            if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(delegate { return Fetch(u, postData, headers); });
                return;
            }
            string path = LocalPath(u);
            try
            {
                byte[] data = File.ReadAllBytes(path);
                lock (_lock)
                {
                    _bytes = data;
                }
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    _error = "Couldn't open file " + path + " (" + e.Message + ")";
                }
            }
            _isDone = true;
        }

        private async Task Fetch(string u, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, u);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = h.Value;
                            continue;
                        }
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    request.Content = content;
                }
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    responseHeaders["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    lock (_lock)
                    {
                        _bytes = data;
                        _responseHeaders = responseHeaders;
                        if ((int)response.StatusCode >= 400)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                lock (_lock)
                {
                    _error = inner.Message;
                }
            }
            _isDone = true;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWWForm()
        {
            _headers["Content-Type"] = "application/x-www-form-urlencoded";
        }

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string>(_headers); }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in _fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
