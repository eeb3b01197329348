/*
 * Combines three async operations into one that finishes after all three have finished. Progress
 * is their plain average, and the outcome depends only on the asset bundle operation.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System.Collections;
using UnityEngine;

namespace BelriTra
{
    public class MiniGameLoadOperation : UnityAsyncOperation
    {
        private readonly IAsyncOperation<AssetBundle> _assetBundleOp;
        private readonly IAsyncOperation<string> _tournamentOp;
        private readonly IAsyncOperation _tapjoyOp;

        public MiniGameLoadOperation(MonoBehaviour owner, IAsyncOperation<AssetBundle> assetBundleOp, IAsyncOperation<string> tournamentOp, IAsyncOperation tapjoyOp): base(assetBundleOp.Name)
        {
            _assetBundleOp = assetBundleOp;
            _tournamentOp = tournamentOp;
            _tapjoyOp = tapjoyOp;

            // Execution starts here, so callers get an operation that is already running.
            Start(owner);
        }

        public AssetBundle AssetBundle => _assetBundleOp.Result;
        public string TournamentInfo => _tournamentOp.Result;
        /// <summary>
        /// For example, progress values of 1.0, 0.5 and 0 give (1.0 + 0.5 + 0) / 3 = 0.5.
        /// </summary>
        public override float Progress => (_assetBundleOp.Progress + _tournamentOp.Progress + _tapjoyOp.Progress) / 3.0f;

        protected override IEnumerator Execute()
        {
            // Waits on each operation in turn, so all three must finish before the outcome is
            // decided.
            yield return _assetBundleOp.WaitHandle;
            yield return _tournamentOp.WaitHandle;
            yield return _tapjoyOp.WaitHandle;

            // A failed tournament or Tapjoy operation still ends in Success.
            if (_assetBundleOp.IsCompletedSuccessfully)
            {
                Success();
            }
            else
            {
                Fail(_assetBundleOp.StatusText);
            }
        }
    }
}
