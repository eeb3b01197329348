using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System.Collections;
using UnityEngine;

namespace BelriTra
{
    public class MiniGameLoadOperation : UnityAsyncOperation
    {
        private readonly IAsyncOperation<AssetBundle> _op1;
        private readonly IAsyncOperation<string> _op2;
        private readonly IAsyncOperation _op3;

        public MiniGameLoadOperation(MonoBehaviour owner, IAsyncOperation<AssetBundle> assetBundleOp, IAsyncOperation<string> tournamentOp, IAsyncOperation tapjoyOp): base(assetBundleOp.Name)
        {
            _op1 = assetBundleOp;
            _op2 = tournamentOp;
            _op3 = tapjoyOp;

            Start(owner);
        }

        public AssetBundle AssetBundle => _op1.Result;
        public string TournamentInfo => _op2.Result;
        /// <summary>
        /// Unweighted mean of the three operations' progress, each taken as 0..1; e.g. 1.0, 0.5 and
        /// 0.0 give 0.5.
        /// </summary>
        public override float Progress => (_op1.Progress + _op2.Progress + _op3.Progress) / 3.0f;

        protected override IEnumerator Execute()
        {
            // All three are awaited in turn, so this completes only after the slowest finishes.
            yield return _op1.WaitHandle;
            yield return _op2.WaitHandle;
            yield return _op3.WaitHandle;

            // Only the asset bundle decides the outcome; failures of the tournament or ad setup do
            // not fail this operation.
            if (_op1.IsCompletedSuccessfully)
            {
                Success();
            }
            else
            {
                Fail(_op1.StatusText);
            }
        }
    }
}
