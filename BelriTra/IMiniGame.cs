using PrineFen.Foundation;
using System.Collections;

namespace BelriTra
{
    /// <summary>
    /// Represents IMiniGame interface.
    /// </summary>
    public interface IMiniGame : IMiniGameData, INamedContext
    {
        /// <summary>
        /// Gets a value indicating whether the game is in auto spin mode.
        /// </summary>
        bool IsAutoSpinMode { get; }

        /// <summary>
        /// Interger if not zero AutoSpin few times.
        /// </summary>
        int AutoSpinCounter { get; set; }

        /// <summary>
        /// Gets a value indicating whether the game is free spin mode.
        /// </summary>
        bool IsFreeSpinMode { get; }

        /// <summary>
        /// Gets a value indicating whether the game is in respin mode.
        /// </summary>
        bool IsRespinMode { get; }

        /// <summary>
        /// Gets a value indicating whether the game is playing win rollup animatiom.
        /// </summary>
        bool IsWinRollupPlaying { get; }

        /// <summary>
        /// Gets a value indicating whether Next round button pressed..
        /// </summary>
        bool IsNextRound { get; }

        /// <summary>
        /// get list of mini game Respin ReelIndexes
        /// </summary>
        int[] RespinReelIndexes { get; }

        /// <summary>
        /// universal HUD of the game.
        /// </summary>
        IUniversalHud Hud { get; }

        /// <summary>
        /// Shows the and clears all the popups in queue.
        /// </summary>
        void ShowQueuedPopups();

        /// <summary>
        /// Determines how spin works: resume bonus or pays.
        /// </summary>
        void NextRound();

        /// <summary>
        /// Result machine is evaluated.
        /// </summary>
        /// <returns>Iterator.</returns>
        IEnumerator SpinEnded();

        /// <summary>
        /// Show paytable.
        /// </summary>
        void ShowPaytable();

        /// <summary>
        /// Stop all winanimations.
        /// </summary>
        /// <param name="stopSlotAnimations">if set to <c>true</c> stop slot animations.</param>
        void StopWinAnimations(bool stopSlotAnimations = true);

        /// <summary>
        /// Go to bonus wheel.
        /// </summary>
        void GoToBonusWheel();

        /// <summary>
        /// Close bonus wheel.
        /// </summary>
        void CloseBonusWheel();

        /// <summary>
        /// Gets a value indicating whether big win animation is playing.
        /// </summary>
        bool IsBigWinAnimationPlaying { get; }
    }
}
