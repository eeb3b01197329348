/*
 * Runs a tree of asynchronous work as a Unity coroutine hosted by a given MonoBehaviour. Each node
 * may own one operation from InitOperation, plus child nodes added through CreateItem or
 * CreateItemGroup before it starts. When executed, a node first waits for its own operation and
 * raises its events. It then starts every child at once, waits for all of them and fails if any
 * did, passing up the innermost failed item. Progress blends the node's operation with the
 * weighted progress of its children and never moves backwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAsyncQueue : IAsyncQueue, IAsyncQueueItemFactory, IAsyncQueueItem {

    private readonly MonoBehaviour _parentBehaviour;
    private readonly string _name;

    /// <summary>
    /// Children are started together once this node's own operation is done. The list exists only
    /// after the first child is added.
    /// </summary>
    private List<UnityAsyncQueue> _children;
    private IAsyncQueueItem _failedItem;

    /// <summary>
    /// The object returned by InitOperation: an app operation, a wait handle, a Unity
    /// AsyncOperation, a WWW request or null. The helpers below choose their behaviour by testing
    /// its type in that order.
    /// </summary>
    private object _op;
    private AsyncOperationStatusId _status;
    private Coroutine _handle;
    /// <summary>
    /// Highest progress reported so far, kept so the Progress property never decreases.
    /// </summary>
    private float _progress;

    private EventHandler _completedHandler;
    private EventHandler _completedSuccessfullyHandler;
    private EventHandler _failedHandler;

    private float _weight = 1f;


    public UnityAsyncQueue(string name, MonoBehaviour parentBehaviour) {
      _name = name;
      _parentBehaviour = parentBehaviour;
    }


    /// <summary>
    /// Each node runs once: a second call, or a call after WaitHandle has started it, throws
    /// InvalidOperationException. The operation is created here rather than when the item was
    /// added, so its work begins only when the node is executed.
    /// </summary>
    public Coroutine Execute() {
      if (_status != AsyncOperationStatusId.Undefined)
        throw new InvalidOperationException();
      _status = AsyncOperationStatusId.Running;
      _op = InitOperation();
      _handle = _parentBehaviour.StartCoroutine(ProcessInternal());
      return _handle;
    }

    protected virtual object InitOperation() { return null; }


    #region IAsyncQueueItem Members

    public IAsyncQueueItem FailedItem { get { return _failedItem; } }

    public event EventHandler OperationCompleted {
      add { _completedHandler += value; }
      remove { _completedHandler -= value; }
    }

    public event EventHandler OperationCompletedSuccessfully {
      add { _completedSuccessfullyHandler += value; }
      remove { _completedSuccessfullyHandler -= value; }
    }

    public event EventHandler OperationFailed {
      add { _failedHandler += value; }
      remove { _failedHandler -= value; }
    }

    public bool IgnoreOperationError { get; set; }

    /// <summary>
    /// Negative weights are clamped to 0, which leaves that child out of its parent's progress
    /// average.
    /// </summary>
    public float Weight {
      get { return _weight; }
      set {
        if (value < 0) {
          _weight = 0;
          return;
        }
        _weight = value;
      }
    }

    public IAsyncOperation Operation { get { return _op as IAsyncOperation; } }

    #endregion


    #region IAsyncStatus Members

    public bool IsCompletedSuccessfully { get { return _status == AsyncOperationStatusId.Success; } }

    /// <summary>
    /// Example: own operation at 0.4, child A with weight 1 and progress 1, child B with weight 3
    /// and progress 0. The children give 0.25, and the total is (0.4 + 0.25) * 0.5 = 0.325. With no
    /// operation and no children, a started node reads 1 and an unstarted one reads 0.
    /// </summary>
    public float Progress {
      get {
        var progress = 0f;
        if (_status != AsyncOperationStatusId.Undefined) {
          if (_children != null && _children.Count > 0) {
            if (_op != null)
              progress = (GetOperationProgress() + CalcChildrenProgress()) * 0.5f;
            else
              progress = CalcChildrenProgress();
          }
          else if (_op != null)
            progress = GetOperationProgress();
          else
            progress = 1f;
        }
        if (progress > _progress)
          _progress = progress;
        return _progress;
      }
    }

    public AsyncOperationStatusId Status { get { return _status; } }

    public string StatusText {
      get {
        if (_op != null)
          return GetOperationStatusText();
        return string.Empty;
      }
    }

    #endregion


    #region IAsyncWaitHandle Members

    public bool IsCompleted { get { return _status == AsyncOperationStatusId.Success || _status == AsyncOperationStatusId.Failed; } }

    /// <summary>
    /// Reading the wait handle starts the node if it has not run yet, so yielding a fresh queue's
    /// WaitHandle is enough to run it.
    /// </summary>
    public object WaitHandle {
      get {
        if (_status == AsyncOperationStatusId.Undefined)
          Execute();
        return _handle;
      }
    }

    #endregion


    #region INamedContext Members

    public string Name { get { return _name; } }

    #endregion


    #region IAsyncQueueItemFactory Members

    /// <summary>
    /// Items and groups may only be added while the node is unstarted; afterwards
    /// InvalidOperationException is thrown.
    /// </summary>
    public IAsyncQueueItem CreateItem(string itemName, Func<object> opFactory) {
      if (_status != AsyncOperationStatusId.Undefined)
        throw new InvalidOperationException();
      return AddChild(new UnityAsyncQueueItem(itemName, _parentBehaviour, opFactory));
    }

    public IAsyncQueueItem CreateItemGroup(string groupName) {
      if (_status != AsyncOperationStatusId.Undefined)
        throw new InvalidOperationException();
      return AddChild(new UnityAsyncQueue(groupName, _parentBehaviour));
    }

    #endregion


    public override string ToString() {
      if (!string.IsNullOrEmpty(_name))
        return _name;
      if (_op is INamedContext)
        return (_op as INamedContext).Name;
      if (_op is WWW)
        return (_op as WWW).url;
      return base.ToString();
    }

    private object GetOperationWaitHandle() {
      if (_op is IAsyncWaitHandle)
        return (_op as IAsyncWaitHandle).WaitHandle;
      return _op;
    }

    private float GetOperationProgress() {
      //--- Special AsyncOperation types
      if (_op is IAsyncOperation)
        return (_op as IAsyncOperation).Progress;
      if (_op is IAsyncWaitHandle)
        return (_op as IAsyncWaitHandle).IsCompleted ? 1 : 0;

      //--- Standard Unity async operation types
      if (_op is AsyncOperation)
        return (_op as AsyncOperation).progress;
      if (_op is WWW)
        return (_op as WWW).progress;
      return 0;
    }

    private string GetOperationStatusText() {
      //--- Special AsyncOperation types
      if (_op is IAsyncOperation)
        return (_op as IAsyncOperation).StatusText;
      //--- Standard Unity async operation types
      if (_op is WWW)
        return (_op as WWW).error;
      return string.Empty;
    }

    /// <summary>
    /// After the wait, plain wait handles count as success, resource requests need a loaded asset
    /// and WWW requests need an empty error. An object of any other type reports false.
    /// </summary>
    private bool GetOperationSuccess() {
      //--- Special AsyncOperation types
      if (_op is IAsyncOperation)
        return (_op as IAsyncOperation).IsCompletedSuccessfully;
      if (_op is IAsyncWaitHandle)
        return true;

      //--- Standard Unity async operation types
      if (_op is AsyncOperation) {
        var completed = (_op as AsyncOperation).isDone;
        if (_op is ResourceRequest) {
          var request = _op as ResourceRequest;
          return completed && request.asset != null;
        }
        else
          return completed;
      }
      if (_op is WWW) {
        var request = _op as WWW;
        return request.isDone && string.IsNullOrEmpty(request.error);
      }
      return false;
    }

    /// <summary>
    /// OperationCompleted is raised with this node as sender, while the success and failure events
    /// use the operation object as sender.
    /// </summary>
    private IEnumerator ProcessInternal() {
      //--- Process the operation
      if (_op != null) {
        yield return GetOperationWaitHandle();
        var handle = _completedHandler;
        if (handle != null)
          handle(this, EventArgs.Empty);

        if (GetOperationSuccess()) {
          handle = _completedSuccessfullyHandler;
          if (handle != null)
            handle(_op, EventArgs.Empty);
        }
        else {
          handle = _failedHandler;
          if (handle != null)
            handle(_op, EventArgs.Empty);

          // With IgnoreOperationError set, a failed operation still lets the children run, and the
          // node can end in Success.
          if (!IgnoreOperationError) {
            _status = AsyncOperationStatusId.Failed;
            _failedItem = this;
            yield break;
          }
        }
      }

      //--- Process children
      if (_children != null) {
        // Every child is started before any is awaited, so they run concurrently. The waits follow
        // list order but end only after every child is done.
        foreach (var item in _children)
          item.Execute();

        foreach (var item in _children)
          yield return item.WaitHandle;

        // The first failed child in list order decides the result. Its FailedItem points through
        // any nested groups to the node whose own operation failed.
        foreach (var item in _children) {
          if (!item.IsCompletedSuccessfully) {
            _status = AsyncOperationStatusId.Failed;
            _failedItem = item.FailedItem;
            yield break;
          }
        }
      }
      _status = AsyncOperationStatusId.Success;
    }

    /// <summary>
    /// Weighted mean of child progress; if every weight is 0, the children count as done and 1 is
    /// returned.
    /// </summary>
    private float CalcChildrenProgress() {
      var sum = 0f;
      var totalWeight = 0f;
      foreach (var child in _children) {
        totalWeight += child.Weight;
        sum += child.Progress * child.Weight;
      }
      if (totalWeight > float.Epsilon)
        return sum / totalWeight;
      return 1f;
    }

    private IAsyncQueueItem AddChild(UnityAsyncQueue item) {
      if (_children == null)
        _children = new List<UnityAsyncQueue>(4);
      _children.Add(item);
      return item;
    }
  }
}
