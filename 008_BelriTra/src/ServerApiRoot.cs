using UnityEngine;

using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public static class ServerApiRoot
    {
        /// <summary>
        /// Creates the game-server client on the service root. The tree holds only the offline one.
        /// </summary>
        public static IServerApi InitializeServerApi(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<OfflineServerApi>();
        }
    }
}
