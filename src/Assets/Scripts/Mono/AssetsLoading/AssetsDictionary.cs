#define ASSET_BUNDLE_AUTO_MANAGED

using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Mono.AssetsLoading
{
    public class AssetsDictionary
    {
        private AssetBundle _bundle;
        private readonly Dictionary<string, Object> _loadedAssets;
        private bool _isDependency;

        public AssetsDictionary(AssetBundle bundle, bool isDependency, bool autoManaged)
        {
            if (!autoManaged)
            {
                _loadedAssets = new Dictionary<string, Object>();
            }

            _bundle = bundle;
            _isDependency = isDependency;
        }

        public void LoadAssetsFromBundle()
        {
            if (!IsAutoManaged)
            {
                var assets = _bundle.LoadAllAssets();

                foreach (var asset in assets)
                {
                    var loadedAsset = asset;
                    string key = ToKey(asset);

                    if (_loadedAssets.ContainsKey(key))
                        continue;

                    _loadedAssets.Add(ToKey(asset), loadedAsset);
                }
            }
        }

        public void UnloadBundle()
        {
            UnloadBundleInternal(false);
        }

        public void UnloadAssets()
        {
            if (!IsAutoManaged)
            {
                foreach (var asset in _loadedAssets.Values)
                {
                    if (asset == null)
                        continue;

                    if (asset is GameObject || asset is Component)
                        continue;

                    Resources.UnloadAsset(asset);
                }

                _loadedAssets.Clear();
            }
#if ASSET_BUNDLE_AUTO_MANAGED
            UnloadBundleInternal(true);
#endif
        }

        private void UnloadBundleInternal(bool unloadAllLoadedObjects)
        {
            if (_bundle != null)
            {
                _bundle.Unload(unloadAllLoadedObjects);
                _bundle = null;
            }
        }

        public bool IsDependency
        {
            get { return _isDependency; }
            set { _isDependency = value; }
        }

        public T GetAsset<T>(string name) where T : Object
        {
            Object asset = null;
            if (!IsAutoManaged)
            {
                _loadedAssets.TryGetValue(ToKey(name, typeof(T).Name), out asset);
                if (asset == null)
                {
                    _loadedAssets.TryGetValue(ToKey(name, "GameObject"), out asset);
                }
            }
#if ASSET_BUNDLE_AUTO_MANAGED
            else if (_bundle != null)
            {
                asset = _bundle.LoadAsset(name);
            }
#endif
            return asset != null ? asset.ConvertToType<T>() : null;
        }

        public bool IsAutoManaged
        {
            get { return _loadedAssets == null; }
        }

        private static string ToKey(Object asset)
        {
            return ToKey(asset.name, asset.GetType().Name);
        }

        private static string ToKey(string assetName, string typeName)
        {
            return string.Format("{0}-{1}", assetName, typeName);
        }
    }
}
