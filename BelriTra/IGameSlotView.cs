using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    /// <summary>
    /// Interface representing a slot machine.
    /// </summary>
    public interface IGameSlotView : IUnityGameView,
                                     IDisposable,
                                     IPausable
    {
        /// <summary>
        /// Config of the slot machine.
        /// </summary>
        ISlotConfig Config { get; }
        /// <summary>
        /// The resources the view was created from; they must outlive the view.
        /// </summary>
        IGameSlotResources Resources { get; }

        /// <summary>
        /// Sets the text of fullscreen message.
        /// </summary>
        void SetMessageText(string text);

        /// <summary>
        /// Sets the text of the secondary fullscreen message object.
        /// </summary>
        void SetMessageTextEx(string text);

        /// <summary>
        /// Sets reel positions without the need for spinning.
        /// </summary>
        /// <param name="reelPositions">Array of reel positions to set.</param>
        void SetReelPositions(int[] reelPositions);

        /// <summary>
        /// Override the specified positions of reels with specific symbols.
        /// </summary>
        /// <remarks>
        /// Usage: if reel[2] is to land on free spin symbol after a spin, call this to specify that before the spin starts.
        /// </remarks>
        /// <param name="symbols">Array of overriden symbols.</param>
        void SetSymbolOverrides(ISlotSymbolInstance[] symbols);

        /// <summary>
        /// Spins the reels in the specified spin mode.
        /// </summary>
        /// <remarks>
        /// To force spinning to end, "StopAllReels" needs to be called with target stop positions.
        /// </remarks>
        /// <param name="spinMode">Spin mode of the reels.</param>
        /// <param name="lockedReels">Array of the reels which should be locked in place during this spin</param>
        void Spin(SlotSpinModeId spinMode, int[] lockedReels = null);

        /// <summary>
        /// Stops the reels at the specified position.
        /// </summary>
        /// <remarks>
        /// Only stop animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="reelStops">Position to stop all reels at.</param>
        /// <param name="variableWilds">Override variable wild symbols</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle StopAllReels(int[] reelStops, ISlotSymbolInstance[] variableWilds = null);

        /// <summary>
        /// Stops the reels indefinitely (for cases when the stop position is not known).
        /// </summary>
        /// <remarks>
        /// Animation waits for the stop position from the user.
        /// </remarks>
        void StopAllReels();

        /// <remarks>
        /// Only stop animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        IAsyncWaitHandle StopReel(int reelId, int stopPosition, ReelStopAnimationId animation = ReelStopAnimationId.Default);


        /// <summary>
        /// Animates all paylines simultaneusly.
        /// </summary>
        /// <remarks>
        /// Only win animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="wins">Array of paylines to animate.</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle ShowAllPaylines(ISlotWinInfo[] wins);

        /// <summary>
        /// Animates winning paylines one after another.
        /// </summary>
        /// <remarks>
        /// Only win animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="wins">Array of paylines to animate.</param>
        /// <param name="loopInfinitely">True to cycle wins indefinitely.</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle ShowPaylines(ISlotWinInfo[] wins, bool loopInfinitely = false);

        /// <summary>
        /// Animates one specified payline.
        /// </summary>
        /// <remarks>
        /// Only win animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="wins">Payline information.</param>
        /// <param name="highlightPayline">If true, highlights the symbols used in the payline combination.</param>
        /// <param name="loopInfinitely">True to cycle wins indefinitely.</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle ShowSinglePayline(ISlotWinInfo wins, bool highlightPayline = true, bool loopInfinitely = false);

        /// <summary>
        /// Animates nudging for the current stop positions of the slot.
        /// </summary>
        /// <remarks>
        /// Only nudge animations can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="finalStopPositions">Stop positions to nudge towards.</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle PlayNudgeAnimations(int[] finalStopPositions);

        /// <summary>
        /// Passing false for withAnimation applies the symbols without playing their animation.
        /// </summary>
        IAsyncWaitHandle PlayVariableWildAnimations(ISlotSymbolInstance[] symbols, bool withAnimation = true);

        /// <summary>
        /// intensityLevel selects how strong the win effect is and time sets how long it plays;
        /// reelFrame also shows the reel frame.
        /// </summary>
        void PlayWinAnimations(int intensityLevel, float time, bool reelFrame = false);

        void StopWinAnimations();

        /// <summary>
        /// Animates teases at the specified positions.
        /// </summary>
        /// <param name="symbols">Tease symbols.</param>
        void PlayTeaseAnimations(ISlotSymbolInstance[] symbols);

        /// <summary>
        /// Stops all animations.
        /// </summary>
        void StopAllAnimations();
        /// <summary>
        /// Stops the looping bonus spin sound, which does not end by itself.
        /// </summary>
        void StopReelSpinBonusSound();

		/// <summary>
		/// Plays the sound.
		/// </summary>
		/// <returns>Async handle.</returns>
		/// <param name="sound">Sound ID.</param>
		/// <param name="resetIfAlreadyPlaying">If set to <c>true</c> reset if already playing.</param>
		IAsyncWaitHandle PlaySound(SlotSoundId sound, bool resetIfAlreadyPlaying = false);

        void SetEnableTournament(bool enable);
    }
}
