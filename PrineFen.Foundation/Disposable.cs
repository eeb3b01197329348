/*
 * Calls a subclass's Dispose(true) from Dispose() and marks the object disposed only after that
 * call returns, so a call that throws leaves it undisposed and a later Dispose() runs it again.
 * CheckNotDisposed and AssertNotDisposed throw ObjectDisposedException once the flag is set,
 * naming the object by INamedContext.Name when it implements that interface, else by its type
 * name.
 */
using System;
using System.Diagnostics;

namespace PrineFen.Foundation
{
    public abstract class Disposable : IDisposable
    {
        private bool _disposed = false;

        protected abstract void Dispose(bool disposing);

        public bool IsDisposed
        {
            get { return _disposed; }
        }

        protected void CheckNotDisposed()
        {
            if (_disposed)
            {
                if (this is INamedContext)
                    throw new ObjectDisposedException((this as INamedContext).Name);
                else
                    throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Calls to this method are removed from non-DEBUG builds, so release code gets no check.
        /// </summary>
        [Conditional("DEBUG")]
        protected void AssertNotDisposed()
        {
            CheckNotDisposed();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                Dispose(true);
                _disposed = true;
            }
        }
    }
}
