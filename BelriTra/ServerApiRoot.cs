using UnityEngine;

using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public static class ServerApiRoot
    {
        /// <summary>
        /// Creates the game-server client on the service root: the online one when the server's
        /// address is set, else the offline one.
        /// </summary>
        public static IServerApi InitializeServerApi(GameObject serviceRoot)
        {
            if (!string.IsNullOrEmpty(OnlineServerApi.ConfiguredServerUrl))
            {
                return serviceRoot.CreateServiceManager<OnlineServerApi>();
            }
            return serviceRoot.CreateServiceManager<OfflineServerApi>();
        }
    }
}
