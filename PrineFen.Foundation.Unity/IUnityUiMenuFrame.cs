using System;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents UI menu frame. Menu frames are typically full screen popup.
    /// </summary>
    public interface IUnityUiMenuFrame : IUnityUiFrame, IDisposable
    {
        /// <summary>
        /// Invoked when user clicks on the menu item. Argument represents menu command id.
        /// </summary>
        event Action<int> OnMenuItem;
    }
}
