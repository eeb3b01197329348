using System;
using System.Collections;
using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Loading screen of a slot whose bundle is not cached yet: shows the load progress, then
    /// sets the mini-game state, which makes the slot from the loaded bundle (or reports a failed
    /// load and returns to the lobby).
    /// </summary>
    public sealed class MiniGameLoadState : RalteroState
    {
        private MiniGameLoadStateArgs _args;

        private MiniGameLoadStateView _view;

        public MiniGameLoadState()
        {
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);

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

            StateManager.SetState<MiniGameState>(new MiniGameStateArgs(_args.SlotConfig, _args.MiniGame, _args.Tournament, loadOp));
        }
    }
}
