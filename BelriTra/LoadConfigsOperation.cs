/*
 * Loads the game, mini-game and store JSON configurations into the shared game info object, then
 * reports the outcome through the base operation's Success or Fail. In offline mode the three
 * texts come from bundled resources under AppConfigs. Otherwise they are requested from the server
 * and applied only if all three requests succeed. The constructor starts the operation immediately
 * on the given owner.
 */
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra
{
    public class LoadConfigsOperation : UnityAsyncOperation
    {
        private IServerApi _sapi;
        private IGameInfo _gameInfo;

        public LoadConfigsOperation(IServerApi sapi, IGameInfo gameInfo, MonoBehaviour owner)
            : base(string.Empty)
        {
            _sapi = sapi;
            _gameInfo = gameInfo;
            // Both fields are assigned before Start, because Execute reads them.
            Start(owner);
        }

        protected override IEnumerator Execute()
        {
            if (_sapi.IsOfflineMode)
            {
                ResourceRequest op1 = Resources.LoadAsync("AppConfigs/GameConfig");
                ResourceRequest op2 = Resources.LoadAsync("AppConfigs/MiniGamesConfig");
                ResourceRequest op3 = Resources.LoadAsync("AppConfigs/StoreConfig");

                _gameInfo.Config.FromJson((op1.asset as TextAsset).text);
                _gameInfo.MiniGames.FromJson((op2.asset as TextAsset).text);
                _gameInfo.Store.FromJson((op3.asset as TextAsset).text);

                Success();
            }
            else
            {
                IServerRequest<string> op1 = _sapi.GetGameConfig();
                IServerRequest<string> op2 = _sapi.GetMiniGamesConfig();
                IServerRequest<string> op3 = _sapi.GetStoreConfig();
                // All three requests are created before the first wait, so waiting on them in turn
                // ends once the slowest finishes.
                yield return op1.WaitHandle;
                yield return op2.WaitHandle;
                yield return op3.WaitHandle;

                // If any one request fails, none of the three configs is applied and the operation
                // fails with a single message.
                if (op1.IsCompletedSuccessfully && op2.IsCompletedSuccessfully && op3.IsCompletedSuccessfully)
                {
                    _gameInfo.Config.FromJson(op1.Result);
                    _gameInfo.MiniGames.FromJson(op2.Result);
                    _gameInfo.Store.FromJson(op3.Result);

                    Success();
                }
                else
                {
                    Fail("Failed to load game configuration");
                }
            }
        }
    }

}
