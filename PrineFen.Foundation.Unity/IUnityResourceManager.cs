namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Unity resource manager
    /// </summary>
    public interface IUnityResourceManager : IServiceManager, INamedContext
    {
        /// <summary>
        /// Resource factory
        /// </summary>
        IUnityResourceFactory ResourceFactory { get; set; }

        /// <summary>
        /// Retrieves resource from resource pool.
        /// </summary>
        /// <param name="resourceTypeId">Resource type id</param>
        /// <returns>Unity resource</returns>
        IUnityResource GetResource(int resourceTypeId);

        /// <summary>
        /// Retrieves resource from resource pool.
        /// </summary>
        /// <typeparam name="T">Unity resource type</typeparam>
        /// <param name="resourceTypeId">Resource type id</param>
        /// <returns>Unit resource</returns>
        T GetResource<T>(int resourceTypeId) where T : IUnityResource;

        /// <summary>
        /// Releases owned resource.
        /// </summary>
        /// <param name="resource">Unit resource</param>
        void ReleaseResource(IUnityResource resource);

        /// <summary>
        /// Clears resource pool. Also, >invokes Destroy() method on all pooled resources and,
        /// >then automatically triggers C# garbage collection.
        /// </summary>
        void ClearResourcePool();
    }
}
