using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    /// <summary>
    /// Represents the interface of the fly coins animation controller.
    /// </summary>    
    public interface IFlyCoinsController
    {
        /// <summary>
        /// Executes the fly coins animation.
        /// </summary>
        /// <param name="audio">Unity audio manager (if supplied, sound will be played once when animation starts).</param>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation Execute(IUnityAudioManager audio = null);
    }
}
