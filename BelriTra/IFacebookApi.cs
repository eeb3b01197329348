using Facebook.Unity;
using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Represents the FacebookApi interface.
    /// </summary>
    public interface IFacebookApi : IServiceManager, IFacebookAccountData, INamedContext
    {
        /// <summary>
        /// Gets a value indicating whether the user is logged in with Facebook.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Gets a string that authenticates the user using Facebook.
        /// </summary>
        AccessToken AccessToken { get; }

        /// <summary>
        /// Authenticates the user using Facebook.
        /// </summary>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation Login();

        /// <summary>
        /// Logs out from Facebook.
        /// </summary>
        void Logout();

        /// <summary>
        /// Gets the display name of the user associated with the game.
        /// </summary>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation GetUserName();

        /// <summary>
        /// Gets a profile photo of the specified Facebook user.
        /// </summary>
        /// <param name="facebookId">The Facebook user identifier.</param>
        /// <param name="callback">The callback method to call when the request completes (Texture2D instance will be passed).</param>
        /// <returns>IAsyncOperation instance.</returns>
        IAsyncOperation GetProfilePhoto(string facebookId, FacebookGetProfilePhoto.Callback callback);
    }
}
