/*
 * Exposes a Unity AsyncOperation, under a given name, through the app's operation interface. The
 * status is Running until isDone and Success afterwards, never Failed. The wait handle is the
 * AsyncOperation itself, which a coroutine can yield on.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAsyncOperationWrapper : IAsyncOperation {

    private readonly string _name;
    private readonly AsyncOperation _op;


    public UnityAsyncOperationWrapper(string name, AsyncOperation op) {
      _name = name;
      _op = op;
    }


    #region IAsyncStatus Members

    public bool IsCompletedSuccessfully { get { return _op.isDone; } }

    public float Progress { get { return _op.progress; } }

    public AsyncOperationStatusId Status { get { return _op.isDone ? AsyncOperationStatusId.Success : AsyncOperationStatusId.Running; } }

    public string StatusText { get { return string.Empty; } }

    #endregion


    #region IAsyncWaitHandle Members

    public bool IsCompleted { get { return _op.isDone; } }

    public object WaitHandle { get { return _op; } }

    #endregion


    #region INamedContext Members

    public string Name { get { return _name; } }

    #endregion
  }
}
