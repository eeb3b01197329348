using System;
using UnityEngine;

namespace BelriTra
{
    /// <summary>
    /// Interface representing assets necessary to create an instance of a game.
    /// </summary>
    public interface IGameSlotResources : IDisposable
    {
        /// <summary>
        /// Parents for the created slot and bonus wheel objects.
        /// </summary>
        Transform SlotTransform { get; }
        Transform BonusWheelTransform { get; }

        /// <summary>
        /// Raw configuration text for the slot.
        /// </summary>
        string Config { get; }

        /// <summary>
        /// Gets audio clip for specified sound id.
        /// </summary>
        /// <param name="soundId">Sound identifier.</param>
        /// <returns>Audio clip.</returns>
        AudioClip GetSound(SlotSoundId soundId);

        /// <summary>
        /// Gets the game background object (instance is already created by this method).
        /// </summary>
        /// <returns>Background object.</returns>
        GameObject GetBackground();

        /// <summary>
        /// Gets a symbol object by name (instance is already created by this method).
        /// </summary>
        /// <param name="name">Name of symbols as specified in config</param>
        /// <returns>Symbol object.</returns>
        GameObject GetSymbol(string name);

        /// <summary>
        /// Gets a symbol object by complex instance.
        /// </summary>
        /// <param name="symbol">Symbol instance</param>
        /// <returns>Symbol object.</returns>
        GameObject GetSymbol(ISlotSymbolInstance symbol);

        /// <summary>
        /// Gets a multiplier object (instance is already created by this method).
        /// </summary>
        /// <param name="multiplier">Multiplier value.</param>
        /// <param name="final">True if the multiplier is final, false otherwise.</param>
        /// <returns>Multiplier object.</returns>
        GameObject GetSymbolMultiplier(int multiplier, bool final);

        /// <summary>
        /// Gets a reel object (instance is already created by this method).
        /// </summary>
        /// <param name="index">Reel index within the config.</param>
        /// <returns>Reel object.</returns>
        GameObject GetReel(int index);

        /// <summary>
        /// Gets an animation game object prefab. Instance is NOT created.
        /// </summary>
        /// <remarks>
        /// Animations are resources with several key frames specified.
        /// They are usually modified for specific slot to match the required effect.
        /// Animations are located directly on SlotView object for them to be able to render on top of the scene (if the animation is rotated in space for example)
        /// </remarks>
        /// <param name="animationId">ID of the animation.</param>
        /// <returns>Animation game object.</returns>
        GameObject GetAnimation(SlotAnimationId animationId);

        /// <summary>
        /// Shortcuts are game objects which are shared for all instances of this slot resources.
        /// </summary>
        GameObject[] GetAllPaylines();
        /// <summary>
        /// Each of these returns a shared object, so changes made through one slot instance are
        /// seen by every other instance of the same resources.
        /// </summary>
        GameObject GetEdges();
        GameObject GetHighlightedPayline(int index);
        GameObject GetMessage();
        GameObject GetMessageEx();
        /// <summary>
        /// The reel background depends on the spin mode, so it is looked up per mode.
        /// </summary>
        GameObject GetReelBackground(SlotSpinModeId spinMode);
        GameObject GetWinLabel();
        GameObject GetPaylineCounter();
    }
}
