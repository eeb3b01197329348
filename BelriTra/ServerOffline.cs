/*
 * Offline back end: every request is answered locally without any network call. Config requests
 * are read from TextAssets under Resources, all others end as failures, and the dummy URL appears
 * only in log lines.
 */
using System.Collections;
using UnityEngine;
using PrineFen.Foundation;

namespace BelriTra
{
    internal sealed class OfflineServerApi : ServerApi
    {
        #region Overridden members
        public override string Name
        {
            get { return "ServerApi.Offline"; }
        }
        public override string ServerUrl
        {
            get { return "dummy.net"; }
        }
        /// <summary>
        /// urlType, hash and crc are ignored, so resource requests get the same dummy host as game
        /// calls.
        /// </summary>
        protected override ServerApiRequest<T> CreateRequest<T>(string methodName, string methodUrl, ServerUrlId urlType, string hash, uint crc)
        {
            return new OfflineServerApiRequest<T>(this, methodName, ServerUrl, methodUrl);
        }
        #endregion
    }
    internal sealed class OfflineServerApiRequest<T>: ServerApiRequest<T> where T: class
    {
        #region Overridden members
        public override float Progress
        {
            get { return _progress; }
        }
        protected override IEnumerator ExecuteInternal()
        {
            ServerApi.LogRequest(Name, "DUMMY", Url, Params);
            switch (Name)
            {
                case ServerApi.GetSlotConfigRequestName:
                {
                    // GetSlotConfig always adds slotName; for "slot1" the asset path is
                    // "MiniGameConfigs/slot1".
                    var slotName = Params["slotName"];
                    var loadOp = Resources.LoadAsync("MiniGameConfigs/" + slotName);
                    yield return loadOp;
                    LoadSerializable(loadOp.asset as TextAsset, string.Format("Failed to load configuration for game '{0}'", slotName));
                    break;
                }
                case ServerApi.GetGameConfigRequestName:
                {
                    var loadOp = Resources.LoadAsync("AppConfigs/GameConfig");
                    yield return loadOp;
                    LoadSerializable(loadOp.asset as TextAsset, "Failed to load game configuration");
                    break;
                }
                case ServerApi.GetMiniGamesConfigRequestName:
                {
                    var loadOp = Resources.LoadAsync("AppConfigs/MiniGamesConfig");
                    yield return loadOp;
                    LoadSerializable(loadOp.asset as TextAsset, "Failed to load mini-games list");
                    break;
                }
                case ServerApi.GetStoreConfigRequestName:
                {
                    var loadOp = Resources.LoadAsync("AppConfigs/StoreConfig");
                    yield return loadOp;
                    LoadSerializable(loadOp.asset as TextAsset, "Failed to load store configuration");
                    break;
                }
                case ServerApi.GetGameResourcesRequestName:
                {
                    // Fails without yielding and with an empty StatusText, so it finishes inside
                    // Execute and LogRequestState prints no warning.
                    Status = AsyncOperationStatusId.Failed;
                    StatusText = string.Empty;
                    break;
                }
                default:
                {
                    // Waiting one frame keeps this failure from being reported within the Execute
                    // call itself.
                    yield return new WaitForEndOfFrame();
                    ServerApi.LogResponse(Name, "<nodata>");
                    Status = AsyncOperationStatusId.Failed;
                    StatusText = "Offline mode";
                    break;
                }
            }
            // Progress reaches 1 on every branch, whether the request succeeded or failed.
            _progress = 1;
            ServerApi.LogRequestState(this);
        }
        #endregion
        #region Private members
        /// <summary>
        /// A missing asset fails with the given message. Result holds the text only when T is
        /// string; for other T the as-cast yields null while Status is still set to Success.
        /// </summary>
        private void LoadSerializable(TextAsset textAsset, string error)
        {
            if (textAsset != null)
            {
                Result = textAsset.text as T;
                ServerApi.LogResponse(Name, textAsset.text);
                Status = AsyncOperationStatusId.Success;
                StatusText = string.Empty;
            }
            else
            {
                Status = AsyncOperationStatusId.Failed;
                StatusText = error;
            }
        }
        private float _progress;
        #endregion
        #region Init/close
        public OfflineServerApiRequest(ServerApi serverApi, string methodName, string serverUrl, string methodUrl) : base(serverApi, methodName, serverUrl, methodUrl)
        {
        }
        #endregion
    }
}
