/*
 * Wraps a pending asset bundle download as an operation that reports the inner download's
 * progress. When the download ends, it tells the cache manager to forget it, then either keeps the
 * bundle as its result or unloads it. The manager reads and may change UnloadAssetBundle while the
 * download runs, so the choice is made only at completion.
 */
using System.Collections;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{

	public class AssetCacheLoadOperation : UnityAsyncOperation, IAsyncOperation<AssetBundle>
	{
        #region Private Members
		private readonly AssetCacheManager _assetManager;
        private readonly IAsyncOperation<AssetBundle> _op;
        private AssetBundle _assetBundle;
        #endregion

        #region Constructor
        public AssetCacheLoadOperation(AssetCacheManager assetManager, IAsyncOperation<AssetBundle> op, string assetName)
            : base(assetName)
        {
            _assetManager = assetManager;
            _op = op;
            Start(assetManager);
        }
        #endregion

        #region Public Members
        public bool UnloadAssetBundle { get; set; }

        public AssetBundle Result
        {
            get { return _assetBundle; }
        }

		public override float Progress 
		{
            get { return _op.Progress; }
		}
		#endregion

		#region Coroutine Work
		protected override IEnumerator Execute()
        {
            yield return _op.WaitHandle;

            // Removed before the outcome is set, so a request for the same asset after this point
            // starts a new download.
            _assetManager.OpFinished(Name);
            if (_op.IsCompletedSuccessfully)
            {
                Success();
                if (UnloadAssetBundle)
                {
                    _op.Result.Unload(true);
                }
                else
                {
                    _assetBundle = _op.Result;
                }
            }
            else
            {
                Fail(_op.StatusText);
            }
        }
        #endregion
    }
}
