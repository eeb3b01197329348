/*
 * Keeps the server's copy of the player in step with local changes. Each player change event adds
 * a snapshot to a history list capped at 1024 entries and adds its balance change to a running
 * total. Update starts a sync once changes exist, more than 5 seconds have passed since the last
 * sync ended and no sync is running, while SyncPlayerState starts one on demand. Initialize must
 * run before any sync, as the server API and game info are set only there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public class ServerUpdater : MonoBehaviour
    {
        #region Private Members
        private const int _maxOpsListSize = 1024;
        private const int _minSyncTimeout = 5;
        private IServerApi _serverApi;
		private IGameInfo _gameInfo; 
        private LinkedList<IPlayerOperationInfo> _ops = new LinkedList<IPlayerOperationInfo>();
        private long _playerBalance;
        private bool _playerInfoChanged;
        /// <summary>
        /// Counts seconds only while the server is online and restarts at zero when a sync ends,
        /// whether it succeeded or not.
        /// </summary>
        private float _playerSyncTimer;
        private IServerRequest<string> _playerSyncOp;
        #endregion

        #region Public Methods
        public void Initialize(IServerApi serverApi, IGameInfo gameInfo)
        {
            _serverApi = serverApi;
            _gameInfo = gameInfo;
            Subscribe();
        }

        public IAsyncWaitHandle SyncPlayerState()
        {
            if (_serverApi != null && _serverApi.IsServerOnline)
            {
                if (_playerSyncOp == null)
                {
                    // StartCoroutine runs the coroutine up to its first yield, which assigns
                    // _playerSyncOp, so the returned handle is the new request.
                    StartCoroutine(SyncPlayerStateInternal());
                }
                return _playerSyncOp;
            }
            return UnityAsyncOperation.Dummy;
        }

        /// <summary>
        /// Stops any running sync and drops pending changes, so nothing queued before the call is
        /// sent later.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            _ops.Clear();
            _playerBalance = 0;
            _playerInfoChanged = false;
            _playerSyncTimer = 0;
            _playerSyncOp = null;
        }
        #endregion

        #region MonoBehaviour Members
        void OnEnable()
        {
            Subscribe();
        }

        void OnDisable()
        {
            Unsubscribe();
        }
        #endregion

        #region Updating Player Info Async Code
		private void Update () 
        {
            if (_serverApi != null && _serverApi.IsServerOnline)
            {
                _playerSyncTimer += Time.deltaTime;
                if (_playerInfoChanged && _playerSyncTimer > _minSyncTimeout && _playerSyncOp == null)
                {
                    StartCoroutine(SyncPlayerStateInternal());
                }
            }
        }

        private void Subscribe()
        {
            if (_gameInfo != null)
            {
                _gameInfo.Player.Changed += OnPlayerStateChanged;
            }
        }

        private void Unsubscribe()
        {
            if (_gameInfo != null)
            {
                _gameInfo.Player.Changed -= OnPlayerStateChanged;
            }
        }

        private void OnPlayerStateChanged(object sender, PlayerEventArgs e)
        {
            try
            {
                // At 1024 entries the oldest snapshot is dropped to make room.
                if(_ops.Count >= _maxOpsListSize)
                {
                    _ops.RemoveFirst();
                }
                _ops.AddLast(e.GetOperationSnapshot());
                _playerBalance += e.BalanceChange;
                _playerInfoChanged = true;
            }
            catch
            {
            }
		}
        #endregion

        private IEnumerator SyncPlayerStateInternal()
        {
            if (_playerInfoChanged)
            {
                long addBalance = _playerBalance;
                IPlayerOperationInfo[] history = new IPlayerOperationInfo[_ops.Count];
                _ops.CopyTo(history, 0);

                _playerSyncOp = _serverApi.UpdatePlayerInfo(addBalance, _gameInfo.Player, history);
                // Cleared before waiting, so changes arriving during the request set it again and
                // are sent by a later sync.
                _playerInfoChanged = false;
                yield return _playerSyncOp.WaitHandle;

                if (_playerSyncOp.IsCompletedSuccessfully)
                {
                    foreach (var op in history)
                    {
                        _ops.Remove(op);
                    }
                    // Only the sent amount is subtracted: if 100 was sent and 30 arrived
                    // meanwhile, 30 stays pending and is passed to Update below.
                    _playerBalance -= addBalance;
                }
            }
            else
            {
                _playerSyncOp = _serverApi.GetPlayerInfo();
                yield return _playerSyncOp.WaitHandle;
            }

            try
            {
                if (_playerSyncOp.IsCompletedSuccessfully)
                {
                    _gameInfo.Update(_playerSyncOp.Result, _playerBalance);
                }
                else
                {
                    // A failed sync marks the state as changed so Update retries once the timer
                    // passes 5 seconds.
                    _playerInfoChanged = true;
                }
            }
            finally
            {
                _playerSyncTimer = 0;
                _playerSyncOp = null;
            }
        }
    }
}
