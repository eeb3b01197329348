/*
 * Base view that plays its own AudioSource as music through the app audio manager while enabled.
 * It re-applies the music on/off setting whenever that setting changes. OnButtonClick plays the
 * shared click sound.
 */
using System;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public abstract class RalteroStateView : UnityAppView
    {
        protected RalteroStateView()
            : base()
        {
        }

        public void OnButtonClick()
        {
            GameRoot.Tools.PlayButtonClickSound();
        }

        private void OnEnable()
        {
            AudioSource audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                AppTools.AudioManager.PlayMusic(audioSource);
                // The handler is added only when an AudioSource exists; removing a handler that
                // was never added, as OnDisable may do, has no effect in C#.
                AppTools.AudioManager.MusicSettingsChanged += OnMusicSettingsChanged;
            }
        }

        private void OnDisable()
        {
            if (AppTools != null && AppTools.AudioManager != null)
                AppTools.AudioManager.MusicSettingsChanged -= OnMusicSettingsChanged;
        }

        private void OnMusicSettingsChanged(object sender, EventArgs e)
        {
            AudioSource music = GetComponent<AudioSource>();
            if (music != null)
            {
                // The source is disabled when music is off and restarted from the beginning when
                // turned back on.
                music.enabled = AppTools.AudioManager.MusicOn;
                if (music.enabled)
                    music.Play();
            }
        }
    }
}
