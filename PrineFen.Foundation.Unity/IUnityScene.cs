using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Contains information about Unity level (scene)
    /// </summary>
    public interface IUnityScene : IUnityComponentContainer, INamedContext
    {
        /// <summary>
        /// Scene owner. Unity object that owns this scene. Must be a
        /// reference to valid Unity game object, MonoBehavior or nothing.
        /// </summary>
        object Owner { get; }

        /// <summary>
        /// Asset path
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Build index
        /// </summary>
        int BuildIndex { get; }

        /// <summary>
        /// Checks to see whether level/scene is loaded
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Checks to see whether level/scene is active
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Level/scene content
        /// </summary>
        GameObject[] Content { get; }

        /// <summary>
        /// Sets level/scene to Active. If other level is active, it is made inactive
        /// </summary>
        /// <returns>True on success. False on error, if level/scene is not loaded.</returns>
        bool SetActive();

        /// <summary>
        /// Unloads level/scene
        /// </summary>
        /// <returns>True on success. False if level/scene is not loaded.</returns>
        bool Unload();
    }
}
