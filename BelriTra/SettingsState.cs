/*
 * Runs the gear menu as a dialog state: pushing it marks the HUD gear open and popping it marks it
 * closed. Once the level has loaded, it finds its view, wires the view's events and shows the
 * current sound and music switches. Sound and music presses flip the audio manager's flags
 * directly, play the on or off sound for the new value and redraw both switches. Help and about
 * push their own states on top.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    /// <summary>
    /// Gear menu: switches sound and music of the audio manager and leads to help and about.
    /// </summary>
    public sealed class SettingsState : RalteroStateDialog
    {
        /// <summary>
        /// Null until the level has loaded, and it stays null if the content has no
        /// SettingsStateView, in which case no handlers are wired.
        /// </summary>
        private SettingsStateView _view;

        public SettingsState()
        {
        }

        protected override void OnPush(StateArgs args)
        {
            base.OnPush(args);
            SetGearMenuVisible(true);
        }

        /// <summary>
        /// The gear is reset before the base pop, the reverse of OnPush's order.
        /// </summary>
        protected override void OnPop()
        {
            SetGearMenuVisible(false);
            base.OnPop();
        }

        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            _view = ContentManager.GetComponent<SettingsStateView>();
            if (_view != null)
            {
                _view.SoundPressed += OnSoundPressed;
                _view.MusicPressed += OnMusicPressed;
                _view.HelpPressed += (object sender, EventArgs e) => { StateManager.PushState<HelpState>(); };
                _view.AboutPressed += (object sender, EventArgs e) => { StateManager.PushState<AboutState>(); };
                _view.SetSwitches(AppTools.AudioManager.SoundOn, AppTools.AudioManager.MusicOn);
            }
        }

        private void OnSoundPressed(object sender, EventArgs e)
        {
            IUnityAudioManager audio = AppTools.AudioManager;
            audio.SoundOn = !audio.SoundOn;
            GameRoot.Tools.PlayOnOffSound(audio.SoundOn);
            _view.SetSwitches(audio.SoundOn, audio.MusicOn);
        }

        private void OnMusicPressed(object sender, EventArgs e)
        {
            IUnityAudioManager audio = AppTools.AudioManager;
            audio.MusicOn = !audio.MusicOn;
            GameRoot.Tools.PlayOnOffSound(audio.MusicOn);
            _view.SetSwitches(audio.SoundOn, audio.MusicOn);
        }

        /// <summary>
        /// The HUD's gear shows the menu as open while this state is on the stack.
        /// </summary>
        private static void SetGearMenuVisible(bool visible)
        {
            IUpperHud hud = GameRoot.Tools.UpperHud;
            if (hud != null)
            {
                hud.GearMenuVisible = visible;
            }
        }
    }
}
