using UnityEngine;
using PrineFen.Foundation.Unity;
using PrineFen.Foundation;


namespace BelriTra
{
	/// <summary>
	/// Level-up dialog; skipped levels are shown one after another by pushing another instance for
	/// the level below.
	/// </summary>
	public sealed class LevelUpState : RalteroStateDialog
	{
		public LevelUpState()
		{
		}

		public override UnityAppStateFlags GetFlags()
		{
			// Keeps the scheduler running while the dialog is shown.
			return UnityAppStateFlags.SchedulerEnabled;
		}

		private IMiniGame _miniGame;
        private long _award;
        private int _level;

		protected override void OnLevelLoaded()
		{
			base.OnLevelLoaded();

            IGameInfo gameInfo = GameRoot.Info;
			IPlayerInfo player = gameInfo.Player;
			LevelUpStateView levelUp = ContentManager.GetComponent<LevelUpStateView>();
			
			if (levelUp != null)
			{
				levelUp.MiniGameUnlocking += OnMiniGameUnlocking;
				levelUp.PlayNowPressed += OnPlayNowPressed;

                levelUp.Initialize(_level, _prevLevel);
                levelUp.Award(_award);
			}

            // When more than one level was gained, a dialog for the level below is pushed on top,
            // so levels show from lowest up. Example: prev 3, level 5 pushes level 4, which then
            // shows first.
            if (_level - 1  > _prevLevel)
            {
                // Animations of this instance stop so only the top dialog celebrates.
                if (levelUp != null)
                    levelUp.StopAllAnimations();
                StateManager.PushState<LevelUpState>(new LevelUpStateArgs(_miniGame, _level - 1));
            }
			else
			{
                // Once the lowest level is reached, the static is brought up to the player's real
                // level for the next level-up.
                _prevLevel = player.Level;
			}
		}

		protected override void OnPush(StateArgs args)
		{
			base.OnPush(args);

			if (args is LevelUpStateArgs)
			{
				_miniGame = (args as LevelUpStateArgs).MiniGame;
                _level = (args as LevelUpStateArgs).Level;

                IGameInfo info = GameRoot.Info;
                IPlayerInfo player = info.Player;
                IUpperHud hud = _miniGame.Hud.Upper;

                _award = info.Config.GetCreditsForLevel(_level);
                // The award is credited to the player when pushed; the HUD shows it only on pop.
                player.AddBalance(_award, PlayerOperationId.LevelUpAward, _level.ToString());

                if (_level == player.Level)
                {
                    // Only the top-level dialog records the HUD's shown level as the start of the
                    // chain.
                    _prevLevel = hud.UserLevel;
                }
			}
		}

		protected override void OnPop()
        {
            IGameInfo gameInfo = GameRoot.Info;
            IPlayerInfo player = gameInfo.Player;
            IUpperHud hud = _miniGame.Hud.Upper;
                
            long credits = hud.CreditsBalance;
            // Second SetBalance argument is 1 only for the dialog of the player's current level.
            int rollupTime = _level == player.Level ? 1 : 0;
            hud.SetBalance(credits + _award, rollupTime, -1, false);

            if (_level != player.Level)
            {
                // Lower levels finished their bar, so the HUD bar restarts from empty.
                hud.SetUserXp(0);
            }

			base.OnPop();
		}

        protected override void OnActivate(bool firstActivate)
        {
            base.OnActivate(firstActivate);

			LevelUpStateView levelUp = ContentManager.GetComponent<LevelUpStateView>();

			if (levelUp != null)
			{
                levelUp.StartAnimations();

                IGameInfo gameInfo = GameRoot.Info;
                IPlayerInfo player = gameInfo.Player;
                IUpperHud hud = _miniGame.Hud.Upper;

                // The current level shows real progress, clamped to 0..1; lower levels show a full
                // bar.
                if (_level == player.Level)
                {
                    int levelXp = gameInfo.Config.GetXpForLevel(player.Level);
                    hud.SetUserXp(Mathf.Clamp01((float)player.Xp / (float)levelXp));
                    hud.UserLevel = player.Level;
                }
                else
                {
                    hud.SetUserXp(1);
                    hud.UserLevel = _level;
                }
            }
        }

		private void OnMiniGameUnlocking(object sender, DataEventArgs<string> e)
		{
			GameRoot.Tools.TrackEvent(GameEventId.MiniGameUnlock, e);
		}

		private void OnPlayNowPressed(object sender, DataEventArgs<string> e)
		{
			GameRoot.Tools.OpenMiniGame(e.Value, null);
		}

        /// <summary>
        /// Static so each instance in a chain of pushed dialogs sees the same previous level.
        /// </summary>
        private static int _prevLevel = 0;
	}

	public class LevelUpStateArgs : StateArgs
	{
		public LevelUpStateArgs(IMiniGame miniGame, int level)
		{
			MiniGame = miniGame;
            Level = level;
		}

		public IMiniGame MiniGame
		{
			get;
            private set;
		}

        public int Level
        {
            get;
            private set;
        }
	}
}
