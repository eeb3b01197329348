using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Resource factory
    /// </summary>
	public interface IUnityResourceFactory
    {
        /// <summary>
        /// Creates game object from specified resource type id.
        /// </summary>
        /// <param name="resourceTypeId">Resource type id</param>
        /// <returns>Game object</returns>
        GameObject CreateResource(int resourceTypeId);
    }
}
