/*
 * Keeps one AudioSource per SlotSoundId on a shared container object and plays, stops or pauses
 * them by id. The constructor builds every source up front from the resources' clips and sets
 * looping only for the reel spin, anticipation, bonus spin and bonus wheel spin sounds. Playback
 * goes through the audio manager, while stop, pause and the playing check act on the source
 * directly. The constructor adds an entry for each enum value, so every lookup by id finds one.
 */
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace BelriTra.Src.Private.Controllers
{
    internal class SoundController
    {
        private readonly GameObject _soundContainer;
        private readonly IUnityAudioManager _audioManager;

        private readonly Dictionary<SlotSoundId, AudioSource> _sounds = new Dictionary<SlotSoundId, AudioSource>();

        internal SoundController(GameObject soundContainer, IGameSlotResources resources, IUnityAudioManager audioManager)
        {
            _soundContainer = soundContainer;
            _audioManager = audioManager;

            // create audio sources
            foreach (var soundId in System.Enum.GetValues(typeof(SlotSoundId)))
            {
                // A clip may be null; the source is still created, and Play returns early for it.
                var clip = resources.GetSound((SlotSoundId) soundId);
                var shouldLoop = (SlotSoundId) soundId == SlotSoundId.ReelSpin ||
                                 (SlotSoundId) soundId == SlotSoundId.ReelSpin_02 ||
                                 (SlotSoundId) soundId == SlotSoundId.ReelSpin_03 ||
                                 (SlotSoundId) soundId == SlotSoundId.ReelAnticipation ||
                                 (SlotSoundId) soundId == SlotSoundId.ReelSpinBonus ||
                                 (SlotSoundId) soundId == SlotSoundId.BonusWheelSpin;

                _sounds[(SlotSoundId) soundId] = CreateAudioSource(clip, shouldLoop);
            }
        }

        internal void Play(SlotSoundId soundId, float position = 0.0f, bool resetIfAlreadyPlaying = false)
        {
            var source = _sounds[soundId];

            if (source == null || source.clip == null)
                return;

            // Position is a fraction of the clip length: 0.5 on a 4-second clip starts playback at
            // 2 seconds.
            source.time = source.clip.length * position;
			_audioManager.PlaySound(source, resetIfAlreadyPlaying);
        }

        internal void Stop(SlotSoundId soundId)
        {
            // The engine's null check covers a source destroyed together with its container.
            if (_sounds[soundId] != null)
                _sounds[soundId].Stop();
        }

        internal void Pause(SlotSoundId soundId, bool pause)
        {
            if (_sounds[soundId] == null)
                return;

            if (pause)
            {
                _sounds[soundId].Pause();
            }
            else
            {
                _sounds[soundId].UnPause();
            }
        }

        internal bool IsPlaying(SlotSoundId soundId)
        {
            var source = _sounds[soundId];

            return source != null && source.isPlaying;
        }

        private AudioSource CreateAudioSource(AudioClip clip, bool loop)
        {
            // Each call adds another AudioSource component to the same container, so it ends up
            // with one component per enum value.
            var source = _soundContainer.AddComponent<AudioSource>();

            source.clip = clip;
            source.loop = loop;
            // With playOnAwake off, the source starts only through Play.
            source.playOnAwake = false;

            return source;
        }
    }
}
