using System;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Base UI control
    /// </summary>
    public interface IUnityUiControl : IDisposable
    {
        /// <summary>
        /// Gets or sets visibility flag.
        /// </summary>
        bool Visible { get; set; }
    }
}
