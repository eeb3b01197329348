/*
 * Queue node whose own operation comes from a factory. The factory is called when the node is
 * executed, not when it is created, and a null factory leaves the node without an operation.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity {
  internal class UnityAsyncQueueItem : UnityAsyncQueue {

    private Func<object> _opFactory;


    public UnityAsyncQueueItem(string name, MonoBehaviour parentBehaviour, Func<object> opFactory)
      : base(name, parentBehaviour) {
      _opFactory = opFactory;
    }


    protected override object InitOperation() {
      if (_opFactory != null)
        return _opFactory();
      return base.InitOperation();
    }
  }
}
