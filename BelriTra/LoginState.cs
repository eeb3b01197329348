/*
 * Runs the login screen. Once the scene has loaded, it finds the view, sets whether the Facebook
 * button can be used, and subscribes to the view's two button events. A guest or Facebook press is
 * tracked and then starts a coroutine. That coroutine logs in, loads configs through
 * LoadConfigsOperation and, if both succeed, calls Continue, which moves on to LobbyState. In
 * offline mode a guest press goes straight to Continue. sceneBehaviour is shared by OnLevelLoaded,
 * Update and FbLogin.
 */
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System.Collections;
using System;

namespace BelriTra
{
    /// <summary>
    /// Carries the login kind as the payload of the tracked PlayerLogin and PlayerLoginSuccess
    /// events.
    /// </summary>
    public class UserLoginEventArgs : EventArgs
    {
        public UserLoginEventArgs()
        {
        }

        public UserLoginType LoginType { get; set; }
    }

    public sealed class LoginState : RalteroState
    {
        /// <summary>
        /// Stays null until OnLevelLoaded finds a LoginStateView on the loaded content; if none is
        /// found, the button events are never wired.
        /// </summary>
        private LoginStateView sceneBehaviour;
        /// <summary>
        /// Seconds since Update last rechecked the Facebook button; it is reset to 0 after each
        /// recheck.
        /// </summary>
        private float _time;

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            if (firstActivate)
            {
                // LoginEnter is tracked only on the first activation, so coming back to this state
                // does not count it again.
                GameRoot.Tools.TrackEvent(GameEventId.LoginEnter, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Facebook login is enabled only on mobile, when not already logged in, online mode and
        /// network reachable.
        /// </summary>
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            
            sceneBehaviour = ContentManager.GetComponent<LoginStateView>();
            if (sceneBehaviour != null)
            {
                IGameTools gameTools = GameRoot.Tools;
                sceneBehaviour.SetFbLoginEnabled(
                    Application.isMobilePlatform &&
                    !gameTools.FacebookApi.IsLoggedIn &&
                    !gameTools.ServerApi.IsOfflineMode &&
                    gameTools.IsNetworkReachable);

                sceneBehaviour.LoginFacebookPressed += OnLoginViaFacebook;
                sceneBehaviour.ContinuePressed += OnContinueAsGuest;
             }
        }

        private void Update()
        {
            _time += Time.deltaTime;
            // Rechecks the Facebook button every 5 seconds so network changes show up. This check
            // skips the offline-mode condition.
            if (_time >= 5f)
            {
                if (sceneBehaviour != null)
                {
                    IGameTools gameTools = GameRoot.Tools;

                    sceneBehaviour.SetFbLoginEnabled(
                        Application.isMobilePlatform &&
                        !gameTools.FacebookApi.IsLoggedIn &&
                        gameTools.IsNetworkReachable);
                }
                _time = 0;
            }
        }

        private void OnLoginViaFacebook(object sender, EventArgs args)
        {
            var gameTools = GameRoot.Tools;
            // The press is tracked before any login attempt, so it is counted whether or not the
            // login later succeeds.
            gameTools.TrackEvent(GameEventId.PlayerLogin, new UserLoginEventArgs { LoginType = UserLoginType.Facebook });

            if (gameTools.ServerApi.IsOfflineMode)
            {
            }
            else
            {
                StartCoroutine(FbLogin());
            }
        }

        private void OnContinueAsGuest(object sender, EventArgs args)
        {
            var gameTools = GameRoot.Tools;
            gameTools.TrackEvent(GameEventId.PlayerLogin, new UserLoginEventArgs { LoginType = UserLoginType.Guest });

            if (gameTools.ServerApi.IsOfflineMode)
            {
                Continue(null, UserLoginType.Guest);
            }
            else
            {
                StartCoroutine(Login());
            }
        }

        private IEnumerator Login()
        {
            IGameTools gameTools = GameRoot.Tools;

            // The popup stays up through both the server login and the config load; Continue
            // closes it, and so does the config-failure branch.
            gameTools.ShowWaitPopup();

            IServerRequest<string> loginOp = gameTools.ServerApi.Login();
            yield return loginOp.WaitHandle;

            if (loginOp.IsCompletedSuccessfully)
            {
                // Configs load only after the server login succeeds. The operation starts itself
                // on construction and runs its coroutine on this state.
                LoadConfigsOperation configOp = new LoadConfigsOperation(gameTools.ServerApi, GameRoot.Info, this);
                yield return configOp.WaitHandle;

                if (configOp.IsCompletedSuccessfully)
                {
                    // Player JSON is passed here, but Continue ignores it for guests.
                    Continue(loginOp.Result, UserLoginType.Guest);
                }
                else
                {
                    gameTools.CloseWaitPopup();
                    // On a config failure the state stays on the login screen and shows a message
                    // instead of switching to the lobby.
                    AppTools.MessageBox(GameConstants.MsgAppLoadFailed);
                }
            }
            else
            {
                // A failed server login still continues as guest with the local player.
                Continue(null, UserLoginType.Guest);
            }
        }

        private IEnumerator FbLogin()
        {
            IGameTools gameTools = GameRoot.Tools;
            
            gameTools.ShowWaitPopup();

            // Unlike the guest path, a Facebook login failure does not fall back to a guest
            // Continue; the player stays on this screen.
            IAsyncOperation loginProcess = gameTools.FacebookLogin();
            yield return loginProcess.WaitHandle;

            if (loginProcess.IsCompletedSuccessfully)
            {
                LoadConfigsOperation configOp = new LoadConfigsOperation(gameTools.ServerApi, GameRoot.Info, this);
                yield return configOp.WaitHandle;

                if (configOp.IsCompletedSuccessfully)
                {
                    // The Facebook path passes no player JSON, so Continue skips InitPlayer for
                    // it.
                    Continue(null, UserLoginType.Facebook);
                }
                else
                {
                    sceneBehaviour.SetFbLoginEnabled(Application.isMobilePlatform && !gameTools.FacebookApi.IsLoggedIn);
                    AppTools.MessageBox(GameConstants.MsgAppLoadFailed);
                }
            }
            else
            {
                // On a failed Facebook login the button is re-enabled, since the view disabled
                // both buttons on press.
                sceneBehaviour.SetFbLoginEnabled(Application.isMobilePlatform && !gameTools.FacebookApi.IsLoggedIn);
            }
        }

        /// <summary>
        /// Tracks success, closes the wait popup, updates the asset cache for the player's level
        /// and switches to the lobby. Player data is applied only for a non-guest login with
        /// non-empty JSON.
        /// </summary>
        private void Continue(string playerJsonData, UserLoginType loginType)
        {
            IGameTools gameTools = GameRoot.Tools;
            IGameInfo gameInfo = GameRoot.Info;

            gameTools.TrackEvent(GameEventId.PlayerLoginSuccess, new UserLoginEventArgs { LoginType = loginType });
            gameTools.CloseWaitPopup();
            if (!string.IsNullOrEmpty(playerJsonData) && loginType != UserLoginType.Guest)
            {
                gameTools.InitPlayer(playerJsonData);
            }

            // Reads the level only after any InitPlayer call above, so player data applied by the
            // login decides which assets are cached.
            gameTools.AssetCacheManager.UpdateAssets(gameInfo.Player.Level);
            // Switching state is the last step, after tracking, popup close and the asset cache
            // update have all run.
            StateManager.SetState<LobbyState>(new LobbyStateArgs(false));
        }
    }
}
