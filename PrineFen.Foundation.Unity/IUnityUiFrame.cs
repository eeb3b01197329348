using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// General ui frame.
    /// </summary>
    public interface IUnityUiFrame : IUnityUiControl, IDisposable
    {
        /// <summary>
        /// Anchor. This game object is used to position world to screen translated position.
        /// </summary>
        Transform Anchor { get; set; }

        /// <summary>
        /// Updates frame before the next render.
        /// </summary>
        void UpdateFrame();
    }
}
