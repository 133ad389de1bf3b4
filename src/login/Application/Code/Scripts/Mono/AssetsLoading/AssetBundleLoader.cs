/*
 * Loads asset bundles one at a time from a queue, driven by external calls to Update. Each queued
 * operation becomes current and starts its download. Once the download reports done, the operation
 * is completed so its callback runs, and the next one starts on a later Update. A bundle listed as
 * patched in the patch manifest is read from the patch directory; any other is read from the
 * platform folder under streaming assets. The manifest, patch directory and base path are static,
 * shared by every loader and reset each time one is constructed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Mono.AssetsLoading {
    public class AssetBundleLoader {

		#region Paths and URLs
        private const string AssetBundleDirectory = "AssetBundles";
        private static string _patchDirectory;
        private static string BaseAssetBundlePath { get; set; }
		#endregion


	    private Queue<LoadAssetBundleOperation> _pendingLoadOperations;
        private static PatchManifest _patchManifest = new PatchManifest();
        private LoadAssetBundleOperation _currentLoadOperation;
		
        public AssetBundleLoader() {
            _pendingLoadOperations = new Queue<LoadAssetBundleOperation>();
            
            InitializeBaseAssetBundlePath();

            AssetBundleManager.Log(LogType.Log, string.Format("Loading bundles from: {0}", BaseAssetBundlePath));

			InitializePatchManifest();
        }

        private void InitializeBaseAssetBundlePath() {
            var streamingAssetsPath = GetStreamingAssetsPath();
            var assetBundleDirectory = Path.Combine(streamingAssetsPath, AssetBundleDirectory);
            var platformName = AssetLoadingUtilities.GetPlatformName();
            BaseAssetBundlePath = Path.Combine(assetBundleDirectory, platformName);
        }

		private static void InitializePatchManifest () {
			_patchDirectory = AssetLoadingUtilities.GetPatchDirectory ();
			_patchManifest.InitializeFromFile (_patchDirectory);
		}

        #region Updates

        /// <summary>
        /// Starting an operation and checking it never happen in the same call, so a freshly
        /// started download is first checked on the next Update.
        /// </summary>
        public void Update() {
            if (_currentLoadOperation == null && _pendingLoadOperations.Count > 0) {
                StartNextLoadOperation();
                return;
            }

            if (_currentLoadOperation == null) {
                return;
            }
            
            UpdateCurrentLoad();
        }
        
        /// <summary>
        /// When the bundle is already loaded, only a log line is written and no download is
        /// started.
        /// </summary>
        private void StartNextLoadOperation() {
            _currentLoadOperation = _pendingLoadOperations.Dequeue();

            if (AssetBundleManager.IsLoaded(_currentLoadOperation.BundleName)) {
                Debug.Log("[AssetBundleLoader] " + _currentLoadOperation.BundleName + " is already loaded. Don't need to load it again.");
                return;
            }

            _currentLoadOperation.StartDownload();
        }

        void UpdateCurrentLoad() {
            if (_currentLoadOperation.DownloadCompleted) {
                TerminateCurrentOperation();
            }
        }
        #endregion

        #region Public Methods
        public bool IsLoading(string bundleName) {
            return GetLoadingOperation(bundleName) != null;
        }

        /// <summary>
        /// The current operation is checked before the queue; among queued ones, the earliest
        /// enqueued match wins.
        /// </summary>
        public LoadAssetBundleOperation GetLoadingOperation(string bundleName) {
            if (_currentLoadOperation != null && _currentLoadOperation.BundleName == bundleName) {
                return _currentLoadOperation;
            }
            return _pendingLoadOperations.FirstOrDefault(operation => operation.BundleName == bundleName);
        }

		public void Enqueue(LoadAssetBundleOperation operation) {
			_pendingLoadOperations.Enqueue (operation);
		}

        /// <summary>
        /// Completes the current operation, so its callback still runs, but drops queued operations
        /// without calling their callbacks.
        /// </summary>
        public void Dispose() {
			_patchManifest.Shutdown ();

			if (_currentLoadOperation != null) {
                TerminateCurrentOperation();
            }
            _pendingLoadOperations.Clear();
        }

        /// <summary>
        /// The field is cleared before Complete runs, so the callback sees no current operation and
        /// the next Update can start the queue again.
        /// </summary>
        private void TerminateCurrentOperation() {
            LoadAssetBundleOperation loading = _currentLoadOperation;
            _currentLoadOperation = null;
            loading.Complete();
        }
	    #endregion

		#region Helpers
		public string GetAssetBundlePath(string bundleName) {
			if(_patchManifest.IsBundlePatched(bundleName)) {
				return GetPatchedAssetBundlePath(bundleName);
			} 
			
			return GetDefaultAssetBundlePath(bundleName);
		}
		
		
		private string GetDefaultAssetBundlePath(string bundleName) {
			return Path.Combine(BaseAssetBundlePath, bundleName);
		}

		private string GetPatchedAssetBundlePath(string bundleName) {
			var patchProtocol = GetPatchDirectoryProtocol();
			return patchProtocol + Path.Combine(_patchDirectory, bundleName);
		}

        private static string GetPatchDirectoryProtocol() {
            if (Application.isMobilePlatform || Application.isConsolePlatform)  
            {
                return "file://";
            }

            return "file:///";
        }
            
        private static string GetStreamingAssetsPath() {
            if (Application.isMobilePlatform || Application.isConsolePlatform)
            {
                var path = Application.streamingAssetsPath;
                return path.Replace("\\", "/");
            }
            return "file:///" + Application.streamingAssetsPath;
        }
        #endregion
    }
		
}
