/*
 * Wraps several asset-bundle requests as one async operation. The constructor creates one server
 * request per bundle description. Execute then waits on the requests in array order: it fails with
 * the status text of the first failed request, or succeeds once every request has completed.
 * Progress averages the requests while running, and Result collects the bundles in input order.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;


using System.Collections;
using UnityEngine;

namespace BelriTra
{
    public class LoadingLobbyAssetsOperation : UnityAsyncOperation
    {
        private IServerRequest<AssetBundle>[] _ops;

        public LoadingLobbyAssetsOperation(
            IServerApi sapi,
            IAssetBundleInfo[] resources)
            : base(string.Empty)
        {
            // Array indexes match the input, so Result[i] belongs to resources[i].
            _ops = new IServerRequest<AssetBundle>[resources.Length];

            for (int i = 0; i < _ops.Length; i++)
            {
                _ops[i] = sapi.GetGameResources(resources[i]);
            }
        }

        public AssetBundle[] Result
        {
            get
            {
                // Builds a new array on each read from the requests' own results, so it should be
                // read after the operation succeeds.
                var result = new AssetBundle[_ops.Length];

                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = _ops[i].Result;
                }

                return result;
            }
        }

        public override float Progress
        {
            get
            {
                if (Status == AsyncOperationStatusId.NotStarted)
                {
                    return 0f;
                }

                if (Status == AsyncOperationStatusId.Running)
                {
                    float p = 0f;

                    foreach (var item in _ops)
                    {
                        p += item.Progress;
                    }

                    // The average is an equal-weight mean, so requests at 0.5 and 1.0 give 0.75
                    // regardless of bundle size.
                    return p / _ops.Length;
                }

                // Any finished status, success or failure, reports 1.
                return 1f;
            }
            // Assignments are ignored; progress is always computed from the requests.
            set
            {
            }
        }

        protected override IEnumerator Execute()
        {
            foreach (var op in _ops)
            {
                yield return op.WaitHandle;

                // Because results are checked in array order, the reported failure is the first
                // failing request by position, not necessarily the first to fail in time.
                if (!op.IsCompletedSuccessfully)
                {
                    Fail(op.StatusText);
                    yield break;
                }
            }

            Success();
        }
    }
}
