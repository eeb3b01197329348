using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Lobby state arguments.
    /// </summary>
    public class LobbyStateArgs : StateArgs
    {
        /// <summary>
        /// Initializes a new instance of the LobbyStateArgs class.
        /// </summary>
        /// <param name="isReturnToLobby">True when the player leaves a mini-game for the lobby.</param>
        public LobbyStateArgs(bool isReturnToLobby)
        {
            IsReturnToLobby = isReturnToLobby;
        }

        /// <summary>
        /// Gets a value indicating whether the player left a mini-game for the lobby.
        /// </summary>
        public bool IsReturnToLobby { get; private set; }
    }
}
