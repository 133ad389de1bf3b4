/*
 * Wraps one WWW download of an asset bundle for the queued loader. Also defines the argument types
 * that report a bundle or asset load back with its name and an error flag.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Mono.AssetsLoading {
    /**
	 * This class loads an asset bundle from the asset bundle url.
	 * Each operation is processed only once.
     */
    public class LoadAssetBundleOperation {
		private WWW _loading;
		private string _bundlePath;
		private LoadBundleCompleteDlg _callback;

		/// <summary>
		/// The path is resolved here, so whether the patched or the default copy is read is fixed
		/// when the operation is created.
		/// </summary>
		public LoadAssetBundleOperation(AssetBundleLoader loader, string bundleName, LoadBundleCompleteDlg callback, bool isDependency, bool autoManaged) {
			BundleName = bundleName;
			_bundlePath = loader.GetAssetBundlePath (BundleName);
			_callback = callback;
			IsDependency = isDependency;
			IsAutoManaged = autoManaged;
		}

	    public string BundleName { get; private set; }

		public bool IsDependency { get; set; }

		public bool IsAutoManaged { get; set; }

		public bool IsSuccess { get; private set; }

		public WWW Loading {
			get {
				return _loading;
			}
		}

		public AssetBundle Bundle { 
			get {
				return _loading != null ? _loading.assetBundle  : null;
			}
		}

		/// <summary>
		/// Only valid after StartDownload, since it reads the request directly.
		/// </summary>
		public bool DownloadCompleted {
			get {
				return _loading.isDone;
			}
		}

		public void StartDownload() {
			_loading = new WWW (_bundlePath);
		}

		/// <summary>
		/// IsSuccess is set and the callback runs while the request is still alive; only then is
		/// the request disposed. Bundle and Loading return null afterwards, so the bundle must be
		/// taken inside the callback.
		/// </summary>
		public void Complete() {
			IsSuccess = CheckSuccess ();
			_callback.Invoke (this);
			Dispose ();
		}

		/// <summary>
		/// Success needs a started request with no error text and a non-null bundle.
		/// </summary>
		private bool CheckSuccess() {
			if (_loading == null) {
				return false;
			}

			if (!string.IsNullOrEmpty(_loading.error)) {
				return false;
			}

			if (_loading.assetBundle == null) {
				return false;
			}

			return true;
		}

		private void Dispose() {
			if (_loading != null) {
				_loading.Dispose ();
				_loading = null;
			}
		}
    }

	/// <summary>
	/// Immutable pair of a bundle name and whether loading it failed.
	/// </summary>
	public class LoadAssetBundleCallbackArgs {
		private string _bundleName;
		private bool _errorOccured;

		public LoadAssetBundleCallbackArgs(string bundleName, bool error) {
			_bundleName = bundleName;
			_errorOccured = error;
		}

		public string BundleName { 
			get {
				return _bundleName;
			}
		}

		public bool Error { 
			get {
				return _errorOccured;
			}
		}
	}

	public class LoadAssetCallbackArgs : LoadAssetBundleCallbackArgs {
		private string _assetName;

		public LoadAssetCallbackArgs(string bundleName, string assetName, bool error) : base(bundleName, error) {
			_assetName = assetName;
		}

		public string AssetName {
			get {
				return _assetName;
			}
		}
	}
}
