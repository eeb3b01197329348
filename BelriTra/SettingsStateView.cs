/*
 * Turns button presses into events for SettingsState and writes the sound and music labels the
 * state passes in; close exits through the base view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    /// <summary>
    /// Gear menu view: the sound and music switches, help, about and close.
    /// </summary>
    public sealed class SettingsStateView : RalteroStateView
    {
        [SerializeField]
        private Text _sound;

        [SerializeField]
        private Text _music;

        public event EventHandler SoundPressed;
        public event EventHandler MusicPressed;
        public event EventHandler HelpPressed;
        public event EventHandler AboutPressed;

        public void SetSwitches(bool soundOn, bool musicOn)
        {
            _sound.text = soundOn ? "SOUND ON" : "SOUND OFF";
            _music.text = musicOn ? "MUSIC ON" : "MUSIC OFF";
        }

        /// <summary>
        /// No click sound here: the state plays the on or off sound for the new setting instead.
        /// </summary>
        public void OnSound()
        {
            Raise(SoundPressed);
        }

        public void OnMusic()
        {
            Raise(MusicPressed);
        }

        /// <summary>
        /// The click sound plays even when nobody listens, unlike the piggy bank view's break
        /// button.
        /// </summary>
        public void OnHelp()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Raise(HelpPressed);
        }

        public void OnAbout()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Raise(AboutPressed);
        }

        public void OnClose()
        {
            GameRoot.Tools.PlayButtonClickSound();
            Exit();
        }

        /// <summary>
        /// A null handler, meaning no subscriber, is skipped.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
