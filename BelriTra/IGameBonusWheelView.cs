using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    /// <summary>
    /// Interface representing a bonus wheel.
    /// </summary>
    public interface IGameBonusWheelView : IUnityGameView,
                                           IDisposable,
                                           IPausable
    {
        /// <summary>
        /// Index of the wheel within its action (to identify to which action it belongs).
        /// </summary>
        int WheelIndex { get; }

        /// <summary>
        /// Spins the wheel to target position.
        /// </summary>
        /// <remarks>
        /// Only spin action can be processed at a time.
        /// Therefore, if this method is called as part of other action (which has not yet finished), the new action will start after the current one finishes.
        /// </remarks>
        /// <param name="targetIndex">Index of the target prize (segment) in the wheel paytable.</param>
        /// <returns>Async handle.</returns>
        IAsyncWaitHandle Spin(int targetIndex);

        /// <summary>
        /// Runs lightning animation on random segments of the wheel.
        /// </summary>
        void RunLightning();
    }
}
