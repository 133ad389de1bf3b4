/*
 * Keeps one global registry of loaded asset bundles and their direct dependencies, and drives an
 * AssetBundleLoader from the Update of a persistent host GameObject. Initialize must come first:
 * it creates the host, loads the platform manifest bundle and stores the AssetBundleManifest, and
 * until that manifest is set every LoadAssetBundle call fails at once. An explicit load queues an
 * operation, files its callback in _pendingCallbacks and recursively queues each direct dependency
 * from the manifest. Update fires a callback once the bundle and all of its recorded dependencies
 * are loaded. Unloading walks dependency lists in the other direction, keeping a bundle while any
 * recorded list still names it.
 */
namespace Assets.Scripts.Mono.AssetsLoading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// All state is static, so the component instance only supplies the per-frame Update hook.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        private const string AssetBundleManifestName = "AssetBundleManifest";
        /// <summary>
        /// Stays null until OnManifestBundleLoaded assigns it through AssetBundleManifestObject;
        /// IsInitialized tests only this field.
        /// </summary>
        private static AssetBundleManifest _assetBundleManifest = null;
        private static GameObject _gameObject = null;

        /// <summary>
        /// Entries are added only in OnBundleLoaded and removed only in UnloadAssetBundleInternal;
        /// ReleaseBundle leaves them in place.
        /// </summary>
        private static Dictionary<string, AssetsDictionary> _loadedAssetBundles = new Dictionary<string, AssetsDictionary>();
        /// <summary>
        /// Direct dependency names recorded when a bundle's load first starts, and only for bundles
        /// with at least one dependency; used both to hold back callbacks and as the reference
        /// lists that decide when a bundle may be unloaded.
        /// </summary>
        private static Dictionary<string, string[]> _dependencies = new Dictionary<string, string[]>();

        /// <summary>
        /// Holds only explicit loads; dependency-only operations get no entry unless a later caller
        /// asks for the same bundle. A value may be null or a delegate combining several callers.
        /// </summary>
        private static Dictionary<LoadAssetBundleOperation, LoadAssetBundleDlg> _pendingCallbacks = new Dictionary<LoadAssetBundleOperation, LoadAssetBundleDlg>();

        private static AssetBundleLoader _bundleLoader;
        private static LoadAssetDlg _manifestCallback;

        public static void Initialize(LoadAssetDlg callback)
        {
            // The loader must exist before the host GameObject is created, because the component's
            // Update calls _bundleLoader.Update.
            _bundleLoader = new AssetBundleLoader();
            Initialize(AssetLoadingUtilities.GetPlatformName(), callback);
        }

        private static void Initialize(string manifestAssetBundleName, LoadAssetDlg callback)
        {
            // Creating the object with the component attached starts its per-frame Update, and
            // DontDestroyOnLoad keeps loading running across scene changes.
            _gameObject = new GameObject("AssetBundleManager", new[] { typeof(AssetBundleManager) });
            DontDestroyOnLoad(_gameObject);
            _manifestCallback = callback;
            // Goes straight to StartLoadAssetBundleInternal, because LoadAssetBundle would refuse
            // the request while the manifest is still null; OnManifestBundleLoaded is then fired
            // from UpdatePendingCallbacks on success or from OnBundleLoaded on failure.
            LoadManifestBundle(manifestAssetBundleName, OnManifestBundleLoaded);
        }

        private static void OnManifestBundleLoaded(LoadAssetBundleCallbackArgs args)
        {
            var platformBundleName = AssetLoadingUtilities.GetPlatformName();
            // Success needs both no error and a name equal to the platform bundle name that
            // Initialize requested.
            var withoutError = args.BundleName == platformBundleName && !args.Error;
            if (withoutError)
            {
                var manifestBundle = GetLoadedAssetBundle(args.BundleName);
                AssetBundleManifestObject = manifestBundle.GetAsset<AssetBundleManifest>(AssetBundleManifestName);
                // Once the manifest object is extracted the bundle is released, but its entry
                // stays in _loadedAssetBundles.
                ReleaseBundleInternal(args.BundleName);

                Debug.Log("Initialization complete !");
            }

            // The caller's callback runs in both cases; its error flag is set when the manifest
            // was not obtained.
            _manifestCallback(new LoadAssetCallbackArgs(platformBundleName, AssetBundleManifestName, !withoutError));
        }

        public static void Shutdown()
        {
            // Loaded bundles go first, then in-flight loads, then any still-waiting callbacks
            // receive an error result before the host object is destroyed.
            ClearLoadedAssetBundles();
            ClearInProgressLoadingBundles();
            ClearPendingCallbacks();

            Destroy(_gameObject);
        }

        private static void ClearLoadedAssetBundles()
        {
            // Enumerable.Reverse buffers the entries before yielding, so UnloadAssetBundle can
            // remove them without breaking the loop; a bundle still listed as a dependency is only
            // marked IsDependency here and is removed later, when its last dependent is unloaded.
            foreach (var pair in _loadedAssetBundles.Reverse())
            {
                UnloadAssetBundle(pair.Key);
            }
        }

        private static void ClearInProgressLoadingBundles()
        {
            _bundleLoader.Dispose();
        }

        private static void ClearPendingCallbacks()
        {
            // Each waiting caller gets an error result; the dictionary is cleared after the loop
            // because removing inside the foreach would throw.
            foreach (var pair in _pendingCallbacks)
            {
                var operation = pair.Key;
                var callback = pair.Value;
                if (callback != null)
                {
                    callback(new LoadAssetBundleCallbackArgs(operation.BundleName, true));
                }
            }

            _pendingCallbacks.Clear();
        }

        private void Update()
        {
            // The loader is advanced before callbacks are checked, so any bundle it finishes
            // during this call can have its callback fired in the same frame.
            _bundleLoader.Update();
            UpdatePendingCallbacks();
        }

        private void UpdatePendingCallbacks()
        {
            // Ready entries are collected first and removed in a second loop, since a dictionary
            // cannot be changed while it is being enumerated.
            var callbacksToCall = new List<KeyValuePair<LoadAssetBundleOperation, LoadAssetBundleDlg>>();
            foreach (var pair in _pendingCallbacks)
            {
                var operation = pair.Key;
                var bundleName = operation.BundleName;
                var callback = pair.Value;

                // Only direct dependencies are checked; for example, if A depends on B, A's
                // callback waits until both A and B are in _loadedAssetBundles, even though A
                // itself finished earlier.
                if (_loadedAssetBundles.ContainsKey(operation.BundleName) && CheckAllDependenciesLoaded(bundleName))
                {
                    callbacksToCall.Add(new KeyValuePair<LoadAssetBundleOperation, LoadAssetBundleDlg>(operation, callback));
                }
            }

            foreach (var pair in callbacksToCall)
            {
                var operation = pair.Key;
                var callback = pair.Value;

                // The entry is removed before the callback runs, so each callback is invoked once.
                _pendingCallbacks.Remove(operation);
                if (callback != null)
                {
                    callback(new LoadAssetBundleCallbackArgs(operation.BundleName, !operation.IsSuccess));
                }
            }
        }

        /// <summary>
        /// Returns true when the bundle has no entry in _dependencies, which covers bundles without
        /// dependencies.
        /// </summary>
        private bool CheckAllDependenciesLoaded(string bundleName)
        {
            string[] dependencies;
            if (_dependencies.TryGetValue(bundleName, out dependencies))
            {
                foreach (var dependency in dependencies)
                {
                    if (!_loadedAssetBundles.ContainsKey(dependency))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static void LoadAssetBundle(EAssetBundle bundleId, LoadAssetBundleDlg callback)
        {
            Log(LogType.Log, "Loading Asset Bundle: " + bundleId);

            // explicitLoad true registers the callback and marks the bundle as not a dependency;
            // autoManaged true is carried into its AssetsDictionary.
            LoadAssetBundle(bundleId.ToString(), callback, true, true);
        }

        public static void LoadManualAssetBundle(EAssetBundle bundleId, LoadAssetBundleDlg callback)
        {
            Log(LogType.Log, "Loading manually Asset Bundle: " + bundleId);

            // Differs from LoadAssetBundle only in passing autoManaged false to the operation and
            // from there to the bundle's AssetsDictionary.
            LoadAssetBundle(bundleId.ToString(), callback, true, false);
        }

        private static void LoadManifestBundle(string bundleName, LoadAssetBundleDlg callback)
        {
            Log(LogType.Log, "Loading Asset Bundle Manifest: " + bundleName);

            StartLoadAssetBundleInternal(bundleName, callback, false);
        }

        private static void LoadAssetBundle(string bundleName, LoadAssetBundleDlg callback, bool explicitLoad)
        {
            // Used for dependency loads, which pass explicitLoad false and no callback.
            LoadAssetBundle(bundleName, callback, explicitLoad, true);
        }

        private static void LoadAssetBundle(string bundleName, LoadAssetBundleDlg callback, bool explicitLoad, bool autoManaged)
        {
            // Before the manifest is set the request fails immediately, with an error callback if
            // one was given.
            if (!IsInitialized())
            {
                Log(LogType.Error, "Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
                if (callback != null)
                {
                    callback(new LoadAssetBundleCallbackArgs(bundleName, true));
                }

                return;
            }

            if (IsLoadedOrLoading(bundleName))
            {
                // An explicit request for a bundle already loaded or loading as a dependency
                // clears IsDependency, so UnloadAssetBundleInternal will not drop it when its
                // dependents are unloaded.
                if (explicitLoad)
                {
                    if (_bundleLoader.IsLoading(bundleName))
                    {
                        var operation = _bundleLoader.GetLoadingOperation(bundleName);
                        if (operation != null)
                        {
                            operation.IsDependency = false;
                        }

                    }
                    else
                    {
                        var assets = GetLoadedAssetBundle(bundleName);
                        if (assets != null)
                        {
                            assets.IsDependency = false;
                        }
                    }
                }

                if (callback != null)
                {
                    Log(LogType.Warning, "AssetBundle already loaded or loading - " + bundleName);
                    // While a load is in flight, the new callback is combined onto that
                    // operation's delegate; TryGetValue yields null when there is no entry, and
                    // null + callback is just callback. Two requests for one loading bundle
                    // therefore share one invocation.
                    var loadingOperation = _bundleLoader.IsLoading(bundleName) ? _bundleLoader.GetLoadingOperation(bundleName) : null;
                    if (loadingOperation != null)
                    {
                        LoadAssetBundleDlg pendingCallback;
                        _pendingCallbacks.TryGetValue(loadingOperation, out pendingCallback);
                        _pendingCallbacks[loadingOperation] = pendingCallback + callback;
                    }
                    else
                    {
                        // For an already loaded bundle the callback runs at once with no error,
                        // without checking whether its dependencies have finished.
                        callback(new LoadAssetBundleCallbackArgs(bundleName, false));
                    }
                }
            }
            else
            {
                if (explicitLoad)
                {
                    // Only explicit loads register a callback; dependency loads run without one.
                    StartLoadAssetBundleInternal(bundleName, callback, autoManaged);
                }
                else
                {
                    StartLoadDependencyBundleInternal(bundleName);
                }
                // The bundle is queued before its dependencies, whose own loads recurse through
                // LoadAssetBundle and so queue the whole tree.
                StartLoadDependencies(bundleName);
            }
        }

        private static bool IsInitialized()
        {
            return _assetBundleManifest != null;
        }

        private static void StartLoadAssetBundleInternal(string bundleName, LoadAssetBundleDlg callback, bool autoManaged)
        {
            // The fourth argument false marks the operation as a non-dependency load;
            // OnBundleLoaded handles completion.
            var operation = new LoadAssetBundleOperation(_bundleLoader, bundleName, OnBundleLoaded, false, autoManaged);
            _pendingCallbacks.Add(operation, callback);
            _bundleLoader.Enqueue(operation);
        }

        private static void StartLoadDependencyBundleInternal(string bundleName)
        {
            var operation = new LoadAssetBundleOperation(_bundleLoader, bundleName, OnBundleLoaded, true, true);
            _bundleLoader.Enqueue(operation);
        }

        /// <summary>
        /// On failure, callbacks are failed for this operation and for every pending bundle whose
        /// direct dependency list names it; an indirect dependency failing is not passed up here.
        /// On success the bundle is wrapped and registered, and its callback waits for
        /// UpdatePendingCallbacks.
        /// </summary>
        private static void OnBundleLoaded(LoadAssetBundleOperation operation)
        {
            var bundleName = operation.BundleName;
            var withError = !operation.IsSuccess;
            if (withError)
            {
                string loadingErrorMessage;
                // A null Loading means the request was never started, so there is no error text to
                // report.
                if (operation.Loading == null)
                {
                    loadingErrorMessage = "loading cannot be started";
                }
                else
                {
                    loadingErrorMessage = operation.Loading.error;
                }
                Log(LogType.Error, string.Format("Fail to load asset bundle: {0} cause: {1}", bundleName, loadingErrorMessage));
                // ToList takes a snapshot so the matching entries can be removed before any
                // callback runs.
                var failedCallbacks = _pendingCallbacks.Where(p => p.Key == operation || DependsOn(p.Key.BundleName, bundleName)).ToList();
                foreach (var pair in failedCallbacks)
                {
                    _pendingCallbacks.Remove(pair.Key);
                }
                foreach (var pair in failedCallbacks)
                {
                    if (pair.Value != null)
                    {
                        pair.Value(new LoadAssetBundleCallbackArgs(pair.Key.BundleName, true));
                    }
                }
            }
            else
            {
                Log(LogType.Log, "Asset bundle properly loaded: " + bundleName);
                var bundle = operation.Bundle;
                var assetsDictionary = new AssetsDictionary(bundle, operation.IsDependency, operation.IsAutoManaged);
                assetsDictionary.LoadAssetsFromBundle();
                // Dictionary.Add throws if the name is already present; load requests avoid that
                // through the IsLoadedOrLoading check.
                _loadedAssetBundles.Add(bundleName, assetsDictionary);
            }
        }

        /// <summary>
        /// Checks only the recorded direct dependencies of bundleName.
        /// </summary>
        private static bool DependsOn(string bundleName, string dependency)
        {
            string[] dependencies;
            return _dependencies.TryGetValue(bundleName, out dependencies) && dependencies.Contains(dependency);
        }

        private static bool IsLoadedOrLoading(string bundleName)
        {
            if (IsLoaded(bundleName))
            {
                return true;
            }
            if (_bundleLoader.IsLoading(bundleName))
            {
                return true;
            }
            return false;
        }

        public static bool IsLoaded(string bundleName)
        {
            return _loadedAssetBundles.ContainsKey(bundleName);
        }

        private static void StartLoadDependencies(string assetBundleName)
        {
            // Dependency lookup needs the manifest, so nothing can be resolved before
            // initialization.
            if (!IsInitialized())
            {
                Log(LogType.Error, "Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
                return;
            }

            var dependencies = _assetBundleManifest.GetDirectDependencies(assetBundleName);

            if (dependencies.Length == 0)
            {
                return;
            }

            // A second load of the same bundle does not record its dependencies again or queue
            // them again.
            if (_dependencies.ContainsKey(assetBundleName))
            {
                Debug.Log("Dependencies of " + assetBundleName + " are already known, and probably loaded.");
                return;
            }
            _dependencies[assetBundleName] = dependencies;

            foreach (var dependency in dependencies)
            {
                Log(LogType.Log, "Loading dependence " + dependency + " of " + assetBundleName);
                // explicitLoad false with no callback: an already present dependency is left
                // alone, and a new one is queued with IsDependency true.
                LoadAssetBundle(dependency, null, false);
            }
        }

        public static void LogLoadedAssetBundles()
        {
            var information = "No asset bundle loaded!";
            // Builds a comma-separated list, e.g. names ui and audio give "ui, audio".
            if (_loadedAssetBundles.Count > 0)
            {
                var loadedAssetBundlesNames = _loadedAssetBundles.Keys.ToArray();
                information = "Are loaded the following asset bundles: " + loadedAssetBundlesNames[0];
                for (var i = 1; i < loadedAssetBundlesNames.Length; i++)
                {
                    information += ", " + loadedAssetBundlesNames[i];
                }
            }

            Log(LogType.Log, information);
        }

        public static T LoadAssetSync<T>(EAssetBundle bundleId, string assetName) where T : UnityEngine.Object
        {
            var assetBundleName = bundleId.ToString();
            // Returns null, and so throws here, both when the bundle is absent and when any of its
            // direct dependencies is not yet loaded; a missing asset only logs and returns null.
            var assetsDictionary = GetLoadedAssetBundle(assetBundleName);
            if (assetsDictionary == null)
            {
                throw new Exception(string.Format("LoadAssetSync - Cannot get loaded asset bundle {0}", assetBundleName));
            }

            var asset = assetsDictionary.GetAsset<T>(assetName);
            if (asset == null)
            {
                Log(LogType.Error, "'" + assetName + "' could not be found in '" + assetBundleName + "'.");
            }
            return asset;
        }

        public static void ReleaseBundle(EAssetBundle bundleId)
        {
            ReleaseBundle(bundleId.ToString());
        }

        public static void ReleaseBundle(string assetBundleName)
        {
            Log(LogType.Log, "Releasing Asset Bundle: " + assetBundleName);

            // Calls UnloadBundle on the bundle's AssetsDictionary while keeping its entries in
            // _loadedAssetBundles and _dependencies.
            ReleaseBundleInternal(assetBundleName);
        }

        private static void ReleaseBundleInternal(string assetBundleName)
        {
            // GetLoadedAssetBundle also returns null when a dependency is missing, which leads to
            // the warning here too.
            var assets = GetLoadedAssetBundle(assetBundleName);
            if (assets == null)
            {
                Log(LogType.Warning, string.Format("You're unloading {0} asset bundle, but it is already unloaded!", assetBundleName));
                return;
            }

            assets.UnloadBundle();
        }

        public static void UnloadAssetBundle(EAssetBundle bundleId)
        {
            UnloadAssetBundle(bundleId.ToString());
        }

        protected static void UnloadAssetBundle(string assetBundleName)
        {
            Log(LogType.Log, "Unloading Assets from Bundle: " + assetBundleName);

            UnloadAssetBundleInternal(assetBundleName, true);

            Log(LogType.Log, _loadedAssetBundles.Count.ToString() + " assetbundle(s) in memory after unloading " + assetBundleName);
        }

        /// <summary>
        /// With no dependents, the bundle is removed if the unload is explicit or it was loaded
        /// only as a dependency, and then its own dependencies are visited. With dependents, an
        /// explicit unload only marks it IsDependency. Example: A depends on B, and both were
        /// loaded explicitly. Unloading B marks it IsDependency; unloading A removes A's list, and
        /// B, now unreferenced and a dependency, is unloaded.
        /// </summary>
        protected static void UnloadAssetBundleInternal(string assetBundleName, bool explicitUnload)
        {
            var assets = GetLoadedAssetBundle(assetBundleName);
            if (assets == null)
            {
                Log(LogType.Warning, string.Format("You're unloading assets from {0} asset bundle, but they are already unloaded!", assetBundleName));
                return;
            }

            var hasDependentBundle = HasDependentBundle(assetBundleName);
            if (!hasDependentBundle)
            {
                // A bundle the caller loaded explicitly is kept when it is reached only as
                // someone's dependency.
                if (explicitUnload || assets.IsDependency)
                {
                    assets.UnloadAssets();
                    UnloadDependencies(assetBundleName);
                    _loadedAssetBundles.Remove(assetBundleName);
                    Log(LogType.Log, assetBundleName + " has been unloaded successfully");
                }
            }
            else
            {
                if (explicitUnload)
                {
                    assets.IsDependency = true;
                }
            }
        }

        protected static void UnloadDependencies(string assetBundleName)
        {
            string[] dependencies;
            if (!_dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                return;
            }

            // The list is removed before the loop so HasDependentBundle no longer counts this
            // bundle as a dependent of its dependencies.
            _dependencies.Remove(assetBundleName);
            foreach (var dependency in dependencies)
            {
                Log(LogType.Log, "Unloading dependency " + dependency);
                UnloadAssetBundleInternal(dependency, false);
            }
        }

        private static bool HasDependentBundle(string bundleName)
        {
            // Scans every recorded dependency list for the name.
            return _dependencies.Values.Any(dependencieList => dependencieList.Contains(bundleName));
        }

        public static void Log(LogType logType, string text)
        {
            // Each message carries the manager's prefix; LogType values other than Error and
            // Warning go to Debug.Log.
            switch (logType)
            {
                case LogType.Error:
                    Debug.LogError("[AssetBundleManager] " + text);
                    break;
                case LogType.Warning:
                    Debug.LogWarning("[AssetBundleManager] " + text);
                    break;
                default:
                    Debug.Log("[AssetBundleManager] " + text);
                    break;
            }
        }

        /// <summary>
        /// Assigning a non-null manifest through this setter is what makes IsInitialized true.
        /// </summary>
        public static AssetBundleManifest AssetBundleManifestObject
        {
            get
            {
                return _assetBundleManifest;
            }
            set
            {
                _assetBundleManifest = value;
            }
        }

        /// <summary>
        /// Same readiness test as UpdatePendingCallbacks: the bundle and each recorded direct
        /// dependency must be in _loadedAssetBundles.
        /// </summary>
        public static bool IsAssetBundleLoaded(EAssetBundle bundleId)
        {
            var assetBundlename = bundleId.ToString();

            AssetsDictionary _;
            if (!_loadedAssetBundles.TryGetValue(assetBundlename, out _))
            {
                return false;
            }

            string[] dependencies;
            if (_dependencies.TryGetValue(assetBundlename, out dependencies))
            {
                foreach (var dependency in dependencies)
                {
                    if (!_loadedAssetBundles.TryGetValue(dependency, out _))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the bundle only when it and every recorded direct dependency are loaded, so
        /// callers treat a bundle with a missing dependency as not loaded.
        /// </summary>
        private static AssetsDictionary GetLoadedAssetBundle(string assetBundleName)
        {
            AssetsDictionary assetBundle;
            _loadedAssetBundles.TryGetValue(assetBundleName, out assetBundle);
            if (assetBundle == null)
            {
                return null;
            }

            string[] dependencies;
            if (!_dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                return assetBundle;
            }

            foreach (var dependency in dependencies)
            {
                AssetsDictionary dependentBundle;
                _loadedAssetBundles.TryGetValue(dependency, out dependentBundle);
                if (dependentBundle == null)
                {
                    return null;
                }
            }

            return assetBundle;
        }
    }
}
