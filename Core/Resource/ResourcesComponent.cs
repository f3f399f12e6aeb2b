/*
 * Loads asset bundles by file name and caches them by name for the life of the component.
 * LoadBundle, or LoadBundleAsync, must run before GetBundle, GetAsset, GetSprite or GetBundleAll,
 * which throw for a bundle not yet loaded. Instance is set in Awake, so static access works only
 * after this entity has been awakened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Loads asset bundles by name from Application.streamingAssetsPath and keeps them loaded.
    /// </summary>
    public class ResourcesComponent : Entity
    {
        public static ResourcesComponent Instance { get; set; }

        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        public bool Contains(string bundleName)
        {
            return _bundles.ContainsKey(bundleName);
        }

        // Loading a loaded bundle does nothing; a missing bundle throws with its name.
        public void LoadBundle(string bundleName)
        {
            if (_bundles.ContainsKey(bundleName))
            {
                return;
            }
            // A name may include subfolders; it is combined with the streaming assets folder, and
            // Unity returns null when the file can't be loaded.
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
            if (bundle == null)
            {
                throw new FileNotFoundException($"asset bundle {bundleName} not found in {Application.streamingAssetsPath}");
            }
            // Cached only after a successful load, so a failed name can be retried later.
            _bundles.Add(bundleName, bundle);
        }

        // Loads at once, so the task is complete when returned; a failure faults the task.
        public async CTask LoadBundleAsync(string bundleName)
        {
            // Nothing is awaited, so the body finishes inside the builder's Start. An exception
            // becomes the task's fault rather than escaping the call: awaiting rethrows it, and if
            // nobody awaits, CTask logs it.
            LoadBundle(bundleName);
        }

        public AssetBundle GetBundle(string bundleName)
        {
            if (!_bundles.TryGetValue(bundleName, out AssetBundle bundle))
            {
                throw new InvalidOperationException($"asset bundle {bundleName} is not loaded");
            }
            return bundle;
        }

        public UnityEngine.Object GetAsset(string bundleName, string assetName)
        {
            // Untyped lookup by name; a null result means the bundle has no such asset, and it
            // becomes an exception here.
            UnityEngine.Object asset = GetBundle(bundleName).LoadAsset(assetName);
            if (asset == null)
            {
                throw new KeyNotFoundException($"asset {assetName} not found in bundle {bundleName}");
            }
            return asset;
        }

        public Sprite GetSprite(string bundleName, string spriteName)
        {
            // Typed lookup: an asset with this name that isn't a Sprite also gives null and
            // throws.
            Sprite sprite = GetBundle(bundleName).LoadAsset<Sprite>(spriteName);
            if (sprite == null)
            {
                throw new KeyNotFoundException($"sprite {spriteName} not found in bundle {bundleName}");
            }
            return sprite;
        }

        public UnityEngine.Object[] GetBundleAll(string bundleName)
        {
            // Loads every asset in the bundle on each call; the result isn't cached.
            return GetBundle(bundleName).LoadAllAssets();
        }
    }
}
