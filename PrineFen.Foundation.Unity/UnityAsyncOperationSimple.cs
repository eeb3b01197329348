/*
 * Operation completed by hand: it starts Running, and its owner ends it once with Success, Fail or
 * Cancel. Waiting code yields WaitHandle, a WaitUntil that Unity checks each frame until
 * IsCompleted holds.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAsyncOperationSimple : IAsyncOperationControllable {

    private readonly string _name;
    private AsyncOperationStatusId _status;
    private string _statusText = string.Empty;
    private WaitUntil _handle;


    public UnityAsyncOperationSimple()
      : this(string.Empty) { }

    public UnityAsyncOperationSimple(string name) {
      _name = name;
      _status = AsyncOperationStatusId.Running;
      _handle = new WaitUntil(() => IsCompleted);
    }


    /// <summary>
    /// Only a Running operation may finish; a second Success, Fail or Cancel throws
    /// InvalidOperationException.
    /// </summary>
    public void Success() {
      if (_status != AsyncOperationStatusId.Running)
        throw new InvalidOperationException();
      _status = AsyncOperationStatusId.Success;
      _statusText = string.Empty;
    }

    public void Fail(string error) {
      if (_status != AsyncOperationStatusId.Running)
        throw new InvalidOperationException();
      _status = AsyncOperationStatusId.Failed;
      _statusText = error;
    }

    /// <summary>
    /// A cancelled operation reads as Failed with the status text "Cancelled"; there is no separate
    /// cancelled state.
    /// </summary>
    public void Cancel() {
      Fail("Cancelled");
    }


    #region IAsyncStatus Members

    /// <summary>
    /// No partial progress is tracked: 0 while running, 1 once finished either way.
    /// </summary>
    public float Progress { get { return IsCompleted ? 1 : 0; } }

    public AsyncOperationStatusId Status { get { return _status; } }

    public string StatusText { get { return _statusText; } }

    #endregion


    #region IAsyncResult Members

    public bool IsCompletedSuccessfully { get { return _status == AsyncOperationStatusId.Success; } }

    #endregion


    #region IAsyncWaitHandle Members

    public object WaitHandle { get { return _handle; } }

    #endregion


    #region IAsyncResult Members

    public bool IsCompleted { get { return _status == AsyncOperationStatusId.Success || _status == AsyncOperationStatusId.Failed; } }

    #endregion


    #region INamedContext Members

    public string Name { get { return _name; } }

    #endregion
  }
}
