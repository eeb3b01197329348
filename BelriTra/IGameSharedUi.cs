using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface for shared UI functions and operations.
    /// </summary>
    public interface IGameSharedUi
    {
        /// <summary>
        /// Gets or sets a pointer to the upper HUD scene behavior.
        /// </summary>
        IUpperHud UpperHud { get; set; }

        /// <summary>
        /// Plays the sound associated with pressing any button (Sound.UiButtonClick).
        /// </summary>
        void PlayButtonClickSound();

        /// <summary>
        /// Plays the on/off sound (Sound.UiOnOff or Sound.UiOnOffReverse).
        /// </summary>
        /// <param name="on">True to play Sound.UiOnOff; otherwise, false.</param>
        void PlayOnOffSound(bool on);

        /// <summary>
        /// Plays the specified sound.
        /// </summary>
        /// <param name="sound">The sound to play.</param>
        void PlaySound(AudioClip sound);

        /// <summary>
        /// Shows the wait popup.
        /// </summary>
        void ShowWaitPopup();

        /// <summary>
        /// Closes the wait popup.
        /// </summary>
        void CloseWaitPopup();

        /// <summary>
        /// Returns the specified number converted to a string format.
        /// </summary>
        /// <param name="n">The number.</param>
        /// <returns>The number converted to a string.</returns>
        string GetNumberString(int n);

        /// <summary>
        /// Returns the specified number converted to a string format.
        /// </summary>
        /// <param name="n">The number.</param>
        /// <returns>The number converted to a string.</returns>
        string GetNumberString(long n);
    }
}
