/*
 * Tracks mini game bundle loads by name so that repeated requests for a game share one running
 * operation until it finishes. Preloading skips games already in Unity's download cache and
 * discards the bundle once it is downloaded, while explicit loads keep it. Initialize must supply
 * the server API, and InitializeAssets the asset manager and game list, before any load or cache
 * check, since those methods use them without null checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public class AssetCacheManager : UnityServiceManager, IAssetCacheManager
    {
        #region Private Members
        private IServerApi _serverApi;
        private IAssetManager _assetManager;
        private IMiniGameCollection _miniGames;

        /// <summary>
        /// Keyed by mini game id; an entry lives from its creation in LoadMiniGameInternal until
        /// the operation calls OpFinished.
        /// </summary>
        private Dictionary<string, AssetCacheLoadOperation> _assetOps = new Dictionary<string, AssetCacheLoadOperation>();
        #endregion
        
        #region Private Methods
	    internal void OpFinished(string assetName)
        {
		    _assetOps.Remove(assetName);
        }
        #endregion

        #region IAssetCacheManager members
        public void Initialize(IServerApi serverApi)
        {
            _serverApi = serverApi;
        }

        public IAsyncWaitHandle InitializeAssets(IAssetManager assetManager, IMiniGameCollection miniGames)
        {
            _assetManager = assetManager;
            _miniGames = miniGames;
            // InitializeInternal ends at its first step, so the returned handle has no asset work
            // to wait for.
            return UnityUtility.CreateWaitObject(this, InitializeInternal());
        }

        public void UpdateAssets(int playerLevel)
        {
            if (_miniGames != null)
            {
                foreach (var game in _miniGames)
                {
                    // Preloads only enabled slot games unlocked at the given level that are not
                    // the active game; a game with PlayerLevel 5 qualifies for playerLevel 5 or
                    // above.
                    if (game.PlayerLevel <= playerLevel && game.Enabled && game.Type == MiniGameTypeId.Slot &&
                        game.Name != MiniGameState.ActiveMiniGameId)
                    {
                        PreloadMiniGame(game.Name);
                    }
                }
            }
        }

        public IAsyncWaitHandle PreloadMiniGame(string miniGameId)
        {
            return (!IsMiniGameCached(miniGameId)) ? LoadMiniGameInternal(miniGameId, true) : UnityAsyncOperation.Dummy;
        }

		public void LockMiniGame(string miniGameId, bool enter)
		{
		}

        public IAsyncOperation<AssetBundle> LoadMiniGame(string miniGameId)
        {
            return LoadMiniGameInternal(miniGameId, false);
        }

        public bool IsMiniGameCached(string miniGameId)
        {
            // With caching disabled this returns false, so PreloadMiniGame then always starts a
            // download.
            if (_serverApi.CachingEnabled)
            {
                var assetInfo = _assetManager.GetAssetInfo(miniGameId, AssetQualityId.Max);
                var hash = Hash128.Parse(assetInfo.Hash);
                return Caching.IsVersionCached(_serverApi.GetUrlForSlot(miniGameId), hash);
            }
            return false;
        }

        public IAsyncOperation<AssetBundle> LoadMiniGameInternal(string miniGameId, bool unloadAssetBundle)
        {
            AssetCacheLoadOperation op;
            // First check if we're already loading it
            if (_assetOps.TryGetValue(miniGameId, out op))
            {
                // Keeping the bundle wins: a preload (true) joined by a LoadMiniGame call (false)
                // gives true & false = false, so the shared operation keeps the bundle for the
                // caller that needs it.
                op.UnloadAssetBundle &= unloadAssetBundle;
            }
            else
            {
                IAssetBundleInfo assetInfo = _assetManager.GetAssetInfo(miniGameId, AssetQualityId.Max);
                var loadOp = _serverApi.GetSlotResources(assetInfo);
                op = new AssetCacheLoadOperation(this, loadOp, miniGameId);
                op.UnloadAssetBundle = unloadAssetBundle;
                _assetOps.Add(miniGameId, op);
            }
            return op;
        }
        #endregion

		#region UnityServiceManager Members
		private IEnumerator InitializeInternal()
        {
            yield break;
        }
        #endregion
    }
}
