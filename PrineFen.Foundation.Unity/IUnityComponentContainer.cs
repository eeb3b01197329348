namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Interface for performing Unity Component lookups on resources.
    /// </summary>
    public interface IUnityComponentContainer
    {
        /// <summary>
        /// Find a component.
        /// </summary>
        /// <typeparam name="T">Component type.</typeparam>
        /// <returns>Matching instance of T.</returns>
        T GetComponent<T>() where T : class;
        
        /// <summary>
        /// Find a component far down the Game Object hierarchy.
        /// </summary>
        /// <typeparam name="T">Component type.</typeparam>
        /// <param name="includeInactive">If true, include children that are disabled.</param>
        /// <returns>Matching instance of T.</returns>
        T GetComponentRecursive<T>(bool includeInactive = false) where T : class;
    }
}
