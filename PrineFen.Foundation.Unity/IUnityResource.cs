using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// base interface for unity resources.
    /// </summary>
    public interface IUnityResource : IUnityGameView, IDisposable
    {
        /// <summary>
        /// Get the resource identifiers.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Get Type id.
        /// </summary>
        int TypeId { get; }

        /// <summary>
        /// Get Type name.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Determines if this resource can be reused for multiple resource requests.
        /// </summary>
        bool IsReusable { get; }

        /// <summary>
        /// Reset this resource to its defaults.
        /// </summary>
        void ResetToDefaults();
    }
}
