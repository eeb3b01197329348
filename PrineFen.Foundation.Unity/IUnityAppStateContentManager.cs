using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// The content of a state: game objects under its content root and the scenes it loaded.
    /// </summary>
    public interface IUnityAppStateContentManager : IUnityComponentContainer
    {
        bool Enabled { get; set; }

        GameObject Root { get; }

        GameObject[] Content { get; }

        IUnityScene[] Scenes { get; }

        void Add(IUnityScene scene);

        void Add(GameObject go);

        bool Remove(IUnityScene scene);

        bool Remove(GameObject go);

        bool Clear();

        bool Contains(IUnityScene scene);
    }
}
