/*
 * State arguments carrying one settable internet-connection flag for the login state.
 */
using PrineFen.Foundation;

namespace BelriTra
{
    public class LoginStateArgs : StateArgs
    {
        public LoginStateArgs()
        {
        }

        public bool IsInternetConnection { get; set; }
    }
}
