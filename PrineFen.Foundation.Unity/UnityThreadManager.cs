/*
 * Lets code on any thread queue work for the Unity main thread, and schedules repeating timed
 * operations that Update drives every frame. RunOnMainThread adds actions to a locked list, which
 * Update empties and runs before stepping each TimedOperation; RunAsync hands work to the thread
 * pool instead. The Create overloads reduce every callback style to one shape: a function that may
 * return a wait handle, plus a completion callback that receives that handle. Each wrapped
 * operation is added to a list that Update polls. That list, Clear and the timed operations use no
 * lock, unlike the action queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Runs queued actions and timed operations on the main thread in Update; RunAsync uses the
    /// thread pool.
    /// </summary>
    internal class UnityThreadManager : UnityServiceManager, IThreadManager, ITimedOperationCollection
    {
        /// <summary>
        /// Shared between caller threads and Update, so every access holds its lock.
        /// </summary>
        private readonly List<Action> _mainThreadActions = new List<Action>();
        /// <summary>
        /// Read and changed without a lock by Create, Clear, TimedOperation.Dispose and Update.
        /// </summary>
        private readonly List<TimedOperation> _operations = new List<TimedOperation>();

        public override string Name { get { return "ThreadManager"; } }

        public ITimedOperationCollection TimedOperations { get { return this; } }

        /// <summary>The action runs in the next Update, also when called from another thread.</summary>
        public void RunOnMainThread(Action action)
        {
            lock (_mainThreadActions)
                _mainThreadActions.Add(action);
        }

        public void RunAsync(Action action)
        {
            // The action runs on a pool thread, so it cannot use Unity APIs that require the main
            // thread; RunOnMainThread is the way back.
            ThreadPool.QueueUserWorkItem(state => action());
        }

        public void Clear()
        {
            // Drops every timed operation without telling it; handles already returned stop being
            // updated, and their Dispose then removes nothing.
            _operations.Clear();
        }

        #region ITimedOperationCollection Members

        public ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Action op)
        {
            // A plain action becomes an op that returns no handle, so Run calls the empty
            // completion right after the action.
            return Add<object>(repeatTimeout, minRepeatTimeout, () => { op(); return null; }, h => { });
        }

        public ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle> op, Action opComplete)
        {
            return Add<object>(repeatTimeout, minRepeatTimeout, op, h => opComplete());
        }

        public ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncOperation> op, Action opSuccess, Action<IAsyncOperation> opError)
        {
            // The handle given back is the one op returned, so the cast to IAsyncOperation matches
            // what op produces.
            return Add<object>(repeatTimeout, minRepeatTimeout, op, h => Complete((IAsyncOperation)h, opSuccess, opError));
        }

        public ITimedOperation<T> Create<T>(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle<T>> op, Action<T> opComplete)
        {
            // Hands opComplete the typed Result of the finished handle rather than the handle
            // itself.
            return Add<T>(repeatTimeout, minRepeatTimeout, op, h => opComplete(((IAsyncWaitHandle<T>)h).Result));
        }

        public ITimedOperation<T> Create<T>(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncOperation<T>> op, Action<T> opSuccess, Action<IAsyncOperation> opError)
        {
            return Add<T>(repeatTimeout, minRepeatTimeout, op, h => Complete((IAsyncOperation)h, () => opSuccess(((IAsyncOperation<T>)h).Result), opError));
        }

        #endregion

        /// <summary>
        /// Splits a finished operation on IsCompletedSuccessfully; every other outcome goes to
        /// opError together with the operation.
        /// </summary>
        private static void Complete(IAsyncOperation op, Action opSuccess, Action<IAsyncOperation> opError)
        {
            if (op.IsCompletedSuccessfully)
                opSuccess();
            else
                opError(op);
        }

        private TimedOperation<T> Add<T>(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle> op, Action<IAsyncWaitHandle> opComplete)
        {
            // T only shapes the returned interface; the stored operation behaves the same for
            // every T.
            var operation = new TimedOperation<T>(this, repeatTimeout, minRepeatTimeout, op, opComplete);
            _operations.Add(operation);
            return operation;
        }

        private void Update()
        {
            Action[] actions;
            // Copying then clearing under the lock lets the actions run without holding it, so an
            // action may queue another one, which waits for the next frame.
            lock (_mainThreadActions)
            {
                actions = _mainThreadActions.ToArray();
                _mainThreadActions.Clear();
            }
            foreach (var action in actions)
                action();
            // Iterates a copy so that callbacks may create or dispose operations during this pass.
            foreach (var operation in _operations.ToArray())
                operation.Update();
        }

        /// <summary>
        /// Runs when enabled and RepeatTimeout has passed since the last run; a run waits for the
        /// previous async operation to complete and for MinRepeatTimeout to have passed.
        /// </summary>
        private class TimedOperation<T> : TimedOperation, ITimedOperation<T>
        {
            public TimedOperation(UnityThreadManager owner, TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle> op, Action<IAsyncWaitHandle> opComplete)
                : base(owner, repeatTimeout, minRepeatTimeout, op, opComplete) { }
        }

        /// <summary>
        /// Holds at most one pending handle; each Update first delivers a finished handle and then
        /// may start the next run in the same frame.
        /// </summary>
        private class TimedOperation : ITimedOperation
        {
            private readonly UnityThreadManager _owner;
            private readonly Func<IAsyncWaitHandle> _op;
            private readonly Action<IAsyncWaitHandle> _opComplete;
            private IAsyncWaitHandle _pending;
            private float _lastRunTime;

            public TimedOperation(UnityThreadManager owner, TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle> op, Action<IAsyncWaitHandle> opComplete)
            {
                _owner = owner;
                RepeatTimeout = repeatTimeout;
                MinRepeatTimeout = minRepeatTimeout;
                _op = op;
                _opComplete = opComplete;
                // The timer starts at creation and Enabled starts false, so an operation runs
                // automatically only once enabled and a full RepeatTimeout has passed.
                _lastRunTime = Time.realtimeSinceStartup;
            }

            public bool Enabled { get; set; }

            public TimeSpan RepeatTimeout { get; private set; }

            public TimeSpan MinRepeatTimeout { get; private set; }

            /// <summary>
            /// Also callable directly, but it does nothing while a handle is pending or
            /// MinRepeatTimeout has not passed; for example, with a minimum of 1 s and the last
            /// start 0.4 s ago, it returns without running.
            /// </summary>
            public void Run()
            {
                if (_pending != null || Elapsed < MinRepeatTimeout.TotalSeconds)
                    return;
                // The timer restarts when a run starts, not when it completes, so RepeatTimeout is
                // measured from start to start.
                _lastRunTime = Time.realtimeSinceStartup;
                _pending = _op();
                // A null handle means the work finished synchronously, so completion fires at once
                // with null.
                if (_pending == null)
                    _opComplete(null);
            }

            public void ResetTimer()
            {
                _lastRunTime = Time.realtimeSinceStartup;
            }

            public void Dispose()
            {
                _owner._operations.Remove(this);
            }

            internal void Update()
            {
                if (_pending != null && _pending.IsCompleted)
                {
                    var handle = _pending;
                    // Clearing the pending handle before the callback lets that callback call Run
                    // and start a new run.
                    _pending = null;
                    _opComplete(handle);
                }
                // Example: enabled, RepeatTimeout 5 s, last start 5.2 s ago, so Run is called. If
                // a handle is still pending, Run returns and the check repeats next frame.
                if (Enabled && Elapsed >= RepeatTimeout.TotalSeconds)
                    Run();
            }

            /// <summary>
            /// Seconds from Time.realtimeSinceStartup, which keeps counting while Time.timeScale is
            /// 0.
            /// </summary>
            private float Elapsed { get { return Time.realtimeSinceStartup - _lastRunTime; } }
        }
    }
}
