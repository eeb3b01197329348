/*
 * Serves the same lobby visuals without asset bundles by copying direct children of a GameObject
 * given to the constructor. The constructor caches the children named "placeholder",
 * "placeholder_logo" and "lock" as fallbacks. On every call, each getter scans the children by
 * exact name and instantiates the first match or the cached fallback, and otherwise returns null.
 * Bundles and event graphics aren't supported here, and Dispose releases nothing.
 */
using PrineFen.Foundation;

using System;

using UnityEngine;

namespace BelriTra
{
    class LobbyResourcesOffline : Disposable, ILobbyResources
    {
        #region ILobbyResources members

        public void AddAssetBundle(AssetBundle assets)
        {
            // Adding a bundle throws NotSupportedException, so callers must not pass bundles to
            // this resource source.
            throw new NotSupportedException();
        }

        public GameObject GetEventGraphics(EventGraphicsId position, Action onComplete)
        {
            // Always null, so callers need to handle missing event graphics.
            return null;
        }

        public GameObject GetSlotCabinet(string slotName, Action onComplete)
        {
            // Only direct children are searched. The first child whose name equals slotName is
            // copied, and the original stays under the root.
            for (int i = 0; i < _root.childCount; ++i)
            {
                var t = _root.GetChild(i);
                if (t.name == slotName)
                {
                    var clone = UnityEngine.Object.Instantiate(t.gameObject);
                    clone.name = slotName;
                    return clone;
                }
            }

            if (_dummy != null)
            {
                var clone = UnityEngine.Object.Instantiate(_dummy);
                clone.name = slotName;
                return clone;
            }
            return null;
        }

        public GameObject GetSlotLogo(string slotName, Action onComplete)
        {
            string logoName = slotName + "_logo";

            for (int i = 0; i < _root.childCount; ++i)
            {
                var t = _root.GetChild(i);
                if (t.name == logoName)
                {
                    var clone = UnityEngine.Object.Instantiate(t.gameObject);
                    clone.name = slotName;
                    return clone;
                }
            }

            if (_dummyLogo != null)
            {
                var clone = UnityEngine.Object.Instantiate(_dummyLogo);
                // The fallback clone is named logoName, e.g. "slotA_logo", whereas a matched
                // child's clone is named "slotA".
                clone.name = logoName;
                return clone;
            }
            return null;
        }

        public GameObject GetSlotPreview(string slotName, Action onComplete)
        {
            string previewName = slotName + "_preview";

            for (int i = 0; i < _root.childCount; ++i)
            {
                var t = _root.GetChild(i);
                if (t.name == previewName)
                {
                    var clone = UnityEngine.Object.Instantiate(t.gameObject);
                    clone.name = slotName;
                    return clone;
                }
            }

            // The preview fallback reuses the cached "placeholder_logo" object; the constructor
            // caches no "placeholder_preview" child.
            if (_dummyLogo != null)
            {
                var clone = UnityEngine.Object.Instantiate(_dummyLogo);
                clone.name = previewName;
                return clone;
            }
            return null;
        }

        public GameObject GetLock()
        {
            if (_lock != null)
            {
                var clone = UnityEngine.Object.Instantiate(_lock);
                clone.name = LobbyResources.CabinetLockName;
                return clone;
            }
            return null;
        }

        #endregion ILobbyResources members

        #region Disposable members

        /// <summary>
        /// Empty: the root object and its children are left for their owner to destroy.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        #endregion Disposable members

        internal LobbyResourcesOffline(GameObject go)
        {
            // go must be non-null, and its transform is kept for every later lookup.
            _root = go.transform;
            for (int i = 0; i < _root.childCount; ++i)
            {
                var t = _root.GetChild(i);
                if (t.name == LobbyResources.PlaceholderCabinetName)
                {
                    // When several children share a fallback name, later ones overwrite earlier
                    // ones, so the last match is cached, unlike the getters, which take the first.
                    _dummy = t.gameObject;
                }
                else if (t.name == LobbyResources.PlaceholderLogoName)
                {
                    _dummyLogo = t.gameObject;
                }
                else if (t.name == LobbyResources.CabinetLockName)
                {
                    _lock = t.gameObject;
                }
            }
        }

        Transform _root;
        GameObject _dummy;
        GameObject _dummyLogo;
        GameObject _lock;
    }
}
