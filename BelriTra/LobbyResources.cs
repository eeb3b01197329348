/*
 * Serves lobby art from Unity asset bundles registered at runtime. Every getter resolves a name
 * through GetAsset, which scans the bundles in the order they were added, then returns a new
 * Instantiate clone, or null. Cabinet, logo and preview lookups fall back to shared placeholder
 * assets when the slot has none, while event graphics have no fallback. Disposing unloads every
 * registered bundle and empties the list.
 */
using PrineFen.Foundation;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace BelriTra
{
    class LobbyResources : Disposable, ILobbyResources
    {
        #region ILobbyResources members

        public void AddAssetBundle(AssetBundle assets)
        {
            // Order matters: when several bundles hold the same asset name, the one added first
            // wins.
            _assetBundles.Add(assets);
        }

        public GameObject GetEventGraphics(EventGraphicsId assetId, Action onComplete)
        {
            // The enum name is appended, e.g. StoreIcon gives "event_StoreIcon", and the clone
            // keeps that full name.
            var assetName = EventGraphicsPrefix + assetId;
            var asset = GetAsset(assetName);
            if (asset != null)
            {
                var clone = UnityEngine.Object.Instantiate(asset);
                clone.name = assetName;
                return clone;
            }

            return null;
        }

        public GameObject GetSlotCabinet(string slotName, Action onComplete)
        {
            var asset = GetAsset(slotName);
            if (asset == null)
            {
                // A missing cabinet falls back to the "placeholder" asset, but the clone is still
                // named slotName, so callers can't tell the two apart by name.
                asset = GetAsset(PlaceholderCabinetName);
            }
            if (asset != null)
            {
                var clone = UnityEngine.Object.Instantiate(asset);
                clone.name = slotName;
                return clone;
            }

            return null;
        }

        public GameObject GetSlotLogo(string slotName, Action onComplete)
        {
            // For example, "slotA" looks up "slotA_logo" and falls back to "placeholder_logo"; the
            // clone is named "slotA" either way.
            var assetName = slotName + "_logo";
            var asset = GetAsset(assetName);
            if (asset == null)
            {
                asset = GetAsset(PlaceholderLogoName);
            }
            if (asset != null)
            {
                var clone = UnityEngine.Object.Instantiate(asset);
                clone.name = slotName;
                return clone;
            }

            return null;
        }

        public GameObject GetSlotPreview(string slotName, Action onComplete)
        {
            var assetName = slotName + "_preview";
            var asset = GetAsset(assetName);
            if (asset == null)
            {
                asset = GetAsset(PlaceholderPreviewName);
            }
            if (asset != null)
            {
                var clone = UnityEngine.Object.Instantiate(asset);
                clone.name = slotName;
                return clone;
            }

            return null;
        }

        public GameObject GetLock()
        {
            var asset = GetAsset(CabinetLockName);
            if (asset != null)
            {
                var clone = UnityEngine.Object.Instantiate(asset);
                clone.name = CabinetLockName;
                return clone;
            }
            return null;
        }

        #endregion ILobbyResources members

        #region Disposable members

        protected override void Dispose(bool disposing)
        {
            foreach (var assetBundle in _assetBundles)
            {
                // unloadAllLoadedObjects true also unloads objects already loaded from the bundle,
                // not just the bundle data.
                assetBundle.Unload(unloadAllLoadedObjects: true);
            }
            // With the list empty, every later lookup finds no bundle and returns null.
            _assetBundles.Clear();
        }

        #endregion Disposable members

        #region Private members

        private GameObject GetAsset(string assetName)
        {
            foreach (var assetBundle in _assetBundles)
            {
                // Contains is checked first so that the first bundle holding the name wins; an
                // empty list yields null.
                if (assetBundle.Contains(assetName))
                {
                    return assetBundle.LoadAsset<GameObject>(assetName);
                }
            }

            return null;
        }

        #endregion Private members




        /// <summary>
        /// Internal so that LobbyResourcesOffline matches child object names against the same
        /// strings.
        /// </summary>
        internal const string PlaceholderCabinetName = "placeholder";
        internal const string PlaceholderLogoName    = "placeholder_logo";
        internal const string PlaceholderPreviewName = "placeholder_preview";
        internal const string CabinetLockName        = "lock";
        internal const string EventGraphicsPrefix    = "event_";

        List<AssetBundle> _assetBundles = new List<AssetBundle>();
    }
}
