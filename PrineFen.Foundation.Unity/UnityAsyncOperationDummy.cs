/*
 * Operation that is finished from the start: it always reports success, full progress and empty
 * texts. Its wait handle is one WaitForEndOfFrame kept for the object's life, so yielding it waits
 * only until the end of the current frame.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAsyncOperationDummy : IAsyncOperation {

    private WaitForEndOfFrame _handle = new WaitForEndOfFrame();


    #region IAsyncStatus Members

    public float Progress { get { return 1; } }

    public AsyncOperationStatusId Status { get { return AsyncOperationStatusId.Success; } }

    public string StatusText { get { return string.Empty; } }

    #endregion


    #region IAsyncResult Members

    public bool IsCompletedSuccessfully { get { return true; } }

    #endregion


    #region IAsyncWaitHandle Members

    public object WaitHandle { get { return _handle; } }

    #endregion


    #region IAsyncResult Members

    public bool IsCompleted { get { return true; } }

    #endregion


    #region INamedContext Members

    public string Name { get { return string.Empty; } }

    #endregion
  }
}
