using System.Collections;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Splash screen at startup: opens the session, loads the configs, the lobby and shared
    /// mini-game resources and the assets, then starts the game (GameRoot.StartGame goes on to
    /// the login or the lobby).
    /// </summary>
    public sealed class LoadingState : RalteroState
    {
        /// <summary>
        /// The status a server refuses the session request with when this client's version is below the lowest it accepts.
        /// </summary>
        private const string _statusUpdateRequired = "UpdateRequired";

        private LoadingStateView _view;

        /// <summary>
        /// Seconds since the state was created; the splash stays at least SplashShowTimeout.
        /// </summary>
        private float _time;

        public LoadingState()
        {
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            _view = ContentManager.GetComponent<LoadingStateView>();
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            if (firstActivate)
            {
                StartCoroutine(Load());
            }
        }

        private void Update()
        {
            _time += Time.deltaTime;
        }

        private IEnumerator Load()
        {
            IGameTools tools = GameRoot.Tools;
            IGameInfo info = GameRoot.Info;
            IServerApi serverApi = tools.ServerApi;

            // A server that does not answer the session request leaves the game in off-line mode.
            IServerRequest<string> sessionOp = serverApi.InitSession();
            yield return sessionOp.WaitHandle;
            if (!serverApi.IsServerOnline)
            {
                serverApi.SetOfflineMode();
            }
            // A server that no longer accepts this client orders an update: the game goes no further.
            else if (sessionOp.StatusText == _statusUpdateRequired)
            {
                StateManager.PushState<ForceUpdateState>();
                yield break;
            }
            SetProgress(0.25f);

            LoadConfigsOperation configOp = new LoadConfigsOperation(serverApi, info, this);
            yield return configOp.WaitHandle;
            if (!configOp.IsCompletedSuccessfully)
            {
                AppTools.MessageBox(GameConstants.MsgAppLoadFailed);
                yield break;
            }
            // A player who has not logged in starts from the loaded config: level 1 and its credits.
            if (!tools.IsLoggedIn)
            {
                info.Player.ResetToDefaults();
            }
            SetProgress(0.5f);

            if (serverApi.IsServerOnline)
            {
                IServerRequest<string> assetsOp = serverApi.GetAssetConfig();
                yield return assetsOp.WaitHandle;
                if (!assetsOp.IsCompletedSuccessfully)
                {
                    AppTools.MessageBox(GameConstants.MsgAppLoadFailed);
                    yield break;
                }
                info.AssetManager.FromJson(assetsOp.Result);

                // Online the lobby graphics come as the shared asset bundles of the asset list.
                LoadingLobbyAssetsOperation lobbyOp = new LoadingLobbyAssetsOperation(serverApi, info.AssetManager.GetSharedAssets(tools.AssetQuality));
                lobbyOp.Start(this);
                while (!lobbyOp.IsCompleted)
                {
                    SetProgress(0.5f + lobbyOp.Progress * 0.25f);
                    yield return null;
                }
                if (!lobbyOp.IsCompletedSuccessfully)
                {
                    AppTools.MessageBox(GameConstants.MsgAppLoadFailed);
                    yield break;
                }

                tools.InitLobbyResources();
                foreach (AssetBundle assetBundle in lobbyOp.Result)
                {
                    tools.LobbyResources.AddAssetBundle(assetBundle);
                }
            }
            else
            {
                tools.InitLobbyResources(Resources.Load<GameObject>(GameRoot.LobbyResourcesPrefabName));
            }
            tools.InitMiniGameSharedResources(Resources.Load<GameObject>(GameRoot.MiniGameSharedResourcesPrefabName));
            SetProgress(0.75f);

            yield return tools.AssetCacheManager.InitializeAssets(info.AssetManager, info.MiniGames).WaitHandle;
            SetProgress(1f);

            while (_time < GameConstants.SplashShowTimeout)
            {
                yield return null;
            }

            tools.StartGame(StateManager);
        }

        private void SetProgress(float progress)
        {
            if (_view != null)
            {
                _view.SetProgress(progress);
            }
        }
    }
}
