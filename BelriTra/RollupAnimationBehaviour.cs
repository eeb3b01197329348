/*
 * Animates a numeric Text label toward each new value written into it. It watches the label's text
 * every frame, and when a caller writes a number other than the one it last showed, it counts from
 * the current value to the new one over RollupTime seconds, rewriting the text on the way. An
 * optional Delay holds the old value first, IsReset restarts the count from zero, and
 * IntensityLevel picks looping and closing clips from the two arrays. Callers set these properties
 * before writing the text, since the next LateUpdate reads them.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using BelriTra;

namespace BelriTra
{
    public class RollupAnimationBehaviour : UnityMonoBehaviour
    {
        [SerializeField]
        private float _rollupTime;

        [SerializeField]
        private float _delay;

        [SerializeField]
        private AudioClip[] _loopSounds;

        [SerializeField]
        private AudioClip[] _terminateSounds;

        /// <summary>
        /// Number parsed from the label this frame.
        /// </summary>
        private long _targetValue;

        private Text _text;

        /// <summary>
        /// End value of the current or last rollup.
        /// </summary>
        private long _value;

        /// <summary>
        /// Value shown during the rollup, kept as a double so small per-frame steps add up.
        /// </summary>
        private double _currentValue;

        /// <summary>
        /// Change per second.
        /// </summary>
        private double _step;

        private bool _isAnimationNow;

        /// <summary>
        /// Seconds waited so far toward _delay.
        /// </summary>
        private float _time;

        private AudioSource _audio;

        private bool _reset = false;

        private int _intensityLevel = -1;

        public float RollupTime
        {
            get
            {
                return _rollupTime;
            }
            set
            {
                _rollupTime = value;
            }
        }

        public float Delay
        {
            get
            {
                return _delay;
            }
            set
            {
                // The wait timer restarts only when no delay was pending; a delay set while
                // another is running keeps the time already waited.
                if (_delay == 0)
                {
                    _time = 0;
                }
                _delay = value;
            }
        }

        public int IntensityLevel
        {
            get
            {
                return _intensityLevel;
            }
            set
            {
                // Clamped to the range from -1 to the last loop clip index, where -1 means no
                // sound; with no loop clips, every value becomes -1.
                _intensityLevel = Mathf.Clamp(value, -1, _loopSounds.Length - 1);
            }
        }

        public bool IsReset
        {
            get
            {
                return _reset;
            }
            set
            {
                _reset = value;
            }
        }

        private void Start()
        {
            _audio = GetComponent<AudioSource>();
            _text = GetComponentInParent<Text>();
            // Reading the label at start means its first text counts as already reached and is not
            // animated; text that does not parse counts as 0.
            long.TryParse(_text.text.Replace(" ", string.Empty), NumberStyles.Number, NumberFormatInfo.CurrentInfo, out _value);
            _currentValue = _value;
            _targetValue = _value;
        }

        private void LateUpdate()
        {
            long.TryParse(_text.text.Replace(" ", string.Empty), NumberStyles.Number, NumberFormatInfo.CurrentInfo, out _targetValue);
            if (_reset)
            {
                // A cancelled rollup also stops its loop sound.
                if (_isAnimationNow)
                {
                    _audio.Stop();
                }
                // Zeroing both values makes the next check treat the label's text as a new target
                // counted up from 0.
                _currentValue = 0;
                _value = 0;
                _isAnimationNow = false;
                _reset = false;
            }

            // A new target is picked up when the text no longer shows the value this component
            // wrote last, so a caller's change made mid-rollup retargets the running rollup.
            if (_value != _targetValue
                && _targetValue != (long)_currentValue)
            {
                if (_loopSounds.Length > 0
                    && _intensityLevel >= 0)
                {
                    _audio.clip = _loopSounds[_intensityLevel];
                    _audio.loop = true;
                    PlaySound();
                }

                // Going from 0 to 1000 with RollupTime 2 gives 500 per second. SetValue handles a
                // RollupTime of 0 before this step is ever used.
                _step = (_targetValue - _currentValue) / _rollupTime;

                _value = _targetValue;
                _isAnimationNow = true;
            }

            SetValue();
        }
        
        private void SetValue()
        {
            if (_currentValue != _value)
            {
                // During a delay the old value is written back over the caller's text each frame,
                // so the new number does not show early.
                if (_delay != 0)
                {
                    _time += Time.deltaTime;
                    if (_time < _delay)
                    {
                        SetText((long)_currentValue);
                        return;
                    }
                }
                
                _delay = 0;
                _time = 0;
                if (_rollupTime == 0)
                {
                    _currentValue = _targetValue;
                    FinishRollup();
                    return;
                }
                
                var addStep = _step * Time.deltaTime;
                // When the distance left is no more than this frame's step, the rollup snaps to
                // its end instead of overshooting.
                if (Math.Abs(_value - _currentValue) <= Math.Abs(addStep))
                {
                    FinishRollup();
                    return;
                }
                _currentValue += addStep;
                SetText((long)_currentValue);
            }
            else if (_delay != 0)
            {
                SetText((long)_currentValue);
            }
        }

        private void FinishRollup()
        {
            _currentValue = _value;
            _isAnimationNow = false;

            _audio.Stop();
            if (_terminateSounds.Length > 0 && _intensityLevel >= 0)
            {
                _audio.loop = false;
                _audio.clip = _terminateSounds[_intensityLevel];
                PlaySound();
            }

            // Resetting the level means the next rollup plays no sound unless a level is set
            // again.
            _intensityLevel = -1;
            SetText(_value);
        }

        private void SetText(long value)
        {
            _text.text = string.Format("{0:n0}", value).Replace(",", " ");
        }

        private void PlaySound()
        {
            // Sound is held back while a delay is set, so a delayed rollup plays no loop clip; its
            // end clip still plays because SetValue clears the delay first.
            if (_delay <= 0)
            {
                AppTools.AudioManager.PlaySound(_audio);
            }
        }
    }
}
