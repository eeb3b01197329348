using PrineFen.Foundation;


using UnityEngine;

namespace BelriTra
{
	/// <summary>
	/// Represents root object and entry point into Common Game Components
	/// </summary>
	public static class GameViewsRoot
	{
		/// <summary>
		/// Bundle-backed resources; bundles must be added with AddAssetBundle before lookups can
		/// succeed.
		/// </summary>
		public static ILobbyResources CreateLobbyResources()
		{
			return new LobbyResources();
		}

        /// <summary>
        /// Offline resources built from the children of the given object.
        /// </summary>
        public static ILobbyResources CreateLobbyResources(GameObject go)
        {
            return new LobbyResourcesOffline(go);
        }
	}
}
