using System;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Unity app state flags
    /// </summary>
    [Flags]
    public enum UnityAppStateFlags
    {
        /// <summary>
        /// Default behavior.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Forces padding of any layers presenting in the scene with vector Zero.
        /// </summary>
        ForceZeroPosition = 1,

        /// <summary>
        /// Fires Unloads unused assets after when application is being closed or restarted.
        /// </summary>
        ForceUnloadUnusedAssets = 2,

        /// <summary>
        /// Allows application to be instantiated more than once. Typically, this is disabled
        /// in development mode to allow working with Unity IDE. It should be activated when
        /// building release version or in production.
        /// </summary>
        EnableMultipleInstances = 4,

        /// <summary>
        /// The state pushes states under a HUD of its own.
        /// </summary>
        PushingHud = 8,

        /// <summary>
        /// The scheduler keeps running while the state is shown.
        /// </summary>
        SchedulerEnabled = 16
    }
}
