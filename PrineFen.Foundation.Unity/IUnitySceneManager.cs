namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Handles scenes/levels - loading, unloading, switching, stacking etc. 
    /// </summary>
    public interface IUnitySceneManager
    {
        /// <summary>
        /// Retrieves array of scenes currently loaded. This includes active scene
        /// as well as any additional scenes/levels that are loaded additively.
        /// </summary>
        IUnityScene[] Scenes { get; }

        /// <summary>
        /// Checks to see whether scene is laoded
        /// </summary>
        /// <param name="sceneName">Scene name assigned by user</param>
        /// <returns>True if scene is loaded</returns>
        bool IsSceneLoaded(string sceneName);

        /// <summary>
        /// Retrieves current scene
        /// </summary>
        /// <returns>Scene info</returns>
        IUnityScene GetActiveScene();

        /// <summary>
        /// Retrieves specified scene
        /// </summary>
        /// <param name="sceneName">Scene name assigned by user</param>
        /// <returns>Scene info</returns>
        IUnityScene GetScene(string sceneName);

        /// <summary>
        /// Asynchronously loads specified scene. After load OnStart() will be
        /// called on all components.
        /// </summary>
        /// <param name="sceneName">Scene name assigned by user</param>
        /// <param name="owner">Reference to Unity GameObject that owns the game scene (game level)</param>
        /// <returns>Asynchronous operation</returns>
        IAsyncOperation<IUnityScene> LoadScene(string sceneName, object owner = default(object));

        /// <summary>
        /// Unloads specified scene
        /// </summary>
        /// <param name="sceneName">Scene name assigned by user</param>
        bool UnloadScene(string sceneName);

        /// <summary>
        /// Sets active scene. >This scene is extracted from the scene list so >that it is displayed >in hierarchy above DontDestroyOnLoad in the >Hierarchy view.
        /// </summary>
        bool SetActiveScene(string sceneName);        
    }
}
