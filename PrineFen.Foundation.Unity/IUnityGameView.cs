using System;
using UnityEngine;


namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents a displayable object in Unity.
    /// </summary>
    public interface IUnityGameView : IDisposable
    {
        /// <summary>
        /// Get the transform for this resource.
        /// </summary>
        Transform RootTransform { get; }

        /// <summary>
        /// Get / set the parent transform for this resource.
        /// </summary>
        Transform ParentTransform { get; set; }

        /// <summary>
        /// Get / set the local position of this resource.
        /// </summary>
        Vector3 Position { get; set; }

        /// <summary>
        /// Get / set the world position of this resource.
        /// </summary>
        Vector3 WorldPosition { get; set; }

        /// <summary>
        /// Get / set the local rotation of this resource.
        /// </summary>
        Quaternion Rotation { get; set; }

        /// <summary>
        /// Get / set the world rotation of this resource.
        /// </summary>
        Quaternion WorldRotation { get; set; }

        /// <summary>
        /// Get / set the scale of this resource.
        /// </summary>
        Vector3 Scale { get; set; }

        /// <summary>
        /// Specify whether this resource is enabled or disabled.
        /// </summary>
        bool Enabled { get; set; } 
    }
}
