using System;
using System.Collections;
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Loading screen of a slot whose bundle is not cached yet: shows the load progress, makes the
    /// slot's resources from the loaded bundle, then sets the mini-game state with them and the load
    /// time (with no resources it reports a failed load and returns to the lobby).
    /// </summary>
    public sealed class MiniGameLoadState : RalteroState
    {
        private MiniGameLoadStateArgs _args;

        private MiniGameLoadStateView _view;

        private float _startTime;

        public MiniGameLoadState()
        {
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            _startTime = Time.realtimeSinceStartup;

            _args = args as MiniGameLoadStateArgs;
            if (_args == null)
            {
                throw new ArgumentException("Invalid argument provided for the mini-game");
            }
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            _view = ContentManager.GetComponent<MiniGameLoadStateView>();
        }

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

            if (firstActivate)
            {
                StartCoroutine(Load());
            }
        }

        private IEnumerator Load()
        {
            MiniGameLoadOperation loadOp = _args.LoadOp;
            while (!loadOp.IsCompleted)
            {
                if (_view != null)
                {
                    _view.SetProgress(loadOp.Progress);
                }
                yield return null;
            }

            // The slot's resources are made here, as MiniGameState makes them from a load operation,
            // and handed on with the measured load time; null resources make it report a failed load.
            IGameSlotResources resources = null;
            if (loadOp.IsCompletedSuccessfully)
            {
                resources = GameSlotViewRoot.CreateSlotResources(loadOp.AssetBundle, GameRoot.Tools.MiniGameSharedResources);
                _args.SlotConfig.FromJson(resources.Config);
                if (!string.IsNullOrEmpty(loadOp.TournamentInfo))
                {
                    _args.Tournament.FromJson(loadOp.TournamentInfo);
                }
            }
            else
            {
                Debug.LogError(loadOp.StatusText);
            }

            StateManager.SetState<MiniGameState>(new MiniGameStateArgs(_args.SlotConfig, _args.MiniGame, _args.Tournament, resources, Time.realtimeSinceStartup - _startTime));
        }
    }
}
