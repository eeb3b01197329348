using System;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Lobby: the games of the mini-game list with their level locks (LobbyStateView), the
    /// player's balance in the upper HUD and the hourly bonus; a selected game opens through
    /// GameRoot.OpenMiniGame.
    /// </summary>
    public sealed class LobbyState : RalteroStateWithUpperHud
    {
        /// <summary>
        /// Lobby states between push and pop.
        /// </summary>
        private static int _statesCount;

        private static bool _isActivated;

        private bool _isReturnToLobby;

        private float _pushTime;

        private LobbyStateView _view;

        public LobbyState()
        {
        }

        /// <summary>
        /// Gets a value indicating whether a lobby state is on the stack.
        /// </summary>
        public static bool IsStateActive
        {
            get { return _statesCount > 0; }
        }

        /// <summary>
        /// Gets a value indicating whether a lobby has been activated: the game has reached its lobby.
        /// </summary>
        public static bool IsActivated
        {
            get { return _isActivated; }
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            ++_statesCount;
            _pushTime = Time.realtimeSinceStartup;

            LobbyStateArgs lobbyArgs = args as LobbyStateArgs;
            _isReturnToLobby = lobbyArgs != null && lobbyArgs.IsReturnToLobby;
        }

        protected override void OnPop()
        {
            --_statesCount;
            base.OnPop();
        }

        /// <summary>
        /// The view lays out the cabinets and locks itself; the base registers its upper HUD.
        /// </summary>
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            _view = ContentManager.GetComponent<LobbyStateView>();
            if (_view != null)
            {
                _view.GameSelected += OnGameSelected;
                _view.HourlyBonusCollected += OnHourlyBonusCollected;
            }
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            if (firstActivate)
            {
                IGameTools tools = GameRoot.Tools;
                tools.TrackEvent(GameEventId.LobbyEnter, new DataEventArgs<float>(Time.realtimeSinceStartup - _pushTime));
                if (_isReturnToLobby)
                {
                    tools.TrackEvent(GameEventId.ReturnToLobby, EventArgs.Empty);
                }
                // A deep link held until the game was initialized is processed now.
                _isActivated = true;
                tools.ProcessDeeplink(StateManager);

                // The daily bonus is offered on entering the lobby while it can be collected.
                if (GameRoot.Info.DailyBonus.IsAvailable)
                {
                    StateManager.PushState<DailyBonusState>();
                }
            }
        }

        private void OnGameSelected(object sender, DataEventArgs<string> e)
        {
            if (GameRoot.Tools.OpenMiniGame(e.Value, StateManager))
            {
                _view.PlaySoundOpenMinigame();
            }
        }

        private void OnHourlyBonusCollected(object sender, EventArgs e)
        {
            GameRoot.Info.HourlyBonus.Collect();
            GameRoot.Tools.TrackEvent(GameEventId.HourlyBonusCollected, EventArgs.Empty);
        }
    }
}
