using System.Collections;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Operation run as a coroutine of its owner: Start runs Execute, which ends it with Success or
    /// Fail. WaitHandle is that coroutine, so a waiter resumes when Execute has returned.
    /// </summary>
    public abstract class UnityAsyncOperation : IAsyncOperation
    {
        private static readonly IAsyncOperation _dummy = new UnityAsyncOperationDummy();

        private readonly string _name;
        private AsyncOperationStatusId _status = AsyncOperationStatusId.NotStarted;
        private string _statusText = string.Empty;
        private float _progress;
        private Coroutine _handle;

        protected UnityAsyncOperation(string name)
        {
            _name = name;
        }

        /// <summary>An operation that has already succeeded.</summary>
        public static IAsyncOperation Dummy
        {
            get { return _dummy; }
        }

        /// <summary>An operation completed by hand through its controller side.</summary>
        public static IAsyncOperationControllable GetControllable(string name)
        {
            return new UnityAsyncOperationSimple(name);
        }

        /// <summary>Starts Execute as a coroutine of the owner; it runs at once up to its first yield.</summary>
        public void Start(MonoBehaviour owner)
        {
            _status = AsyncOperationStatusId.Running;
            _handle = owner.StartCoroutine(Execute());
        }

        protected abstract IEnumerator Execute();

        public void Success()
        {
            _status = AsyncOperationStatusId.Success;
            _statusText = string.Empty;
        }

        public void Fail(string error)
        {
            _status = AsyncOperationStatusId.Failed;
            _statusText = error;
        }

        #region IAsyncOperation Members

        /// <summary>The value last set, or 1 once completed.</summary>
        public virtual float Progress
        {
            get { return IsCompleted ? 1f : _progress; }
            set { _progress = value; }
        }

        public AsyncOperationStatusId Status { get { return _status; } }

        public string StatusText { get { return _statusText; } }

        public bool IsCompletedSuccessfully { get { return _status == AsyncOperationStatusId.Success; } }

        public bool IsCompleted { get { return _status == AsyncOperationStatusId.Success || _status == AsyncOperationStatusId.Failed; } }

        /// <summary>Null until Start has run.</summary>
        public object WaitHandle { get { return _handle; } }

        public string Name { get { return _name; } }

        #endregion
    }
}
