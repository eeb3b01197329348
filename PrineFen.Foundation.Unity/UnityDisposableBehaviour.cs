/*
 * Adds dispose-once behaviour: Dispose calls the subclass's Dispose(true) only the first time,
 * then sets the flag. ResetDisposed clears the flag so pooled objects can be disposed again.
 */
using System.Diagnostics;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>Provides "IDisposable" support to |UnityMonoBehaviour|.</summary>
	public abstract class UnityDisposableBehaviour : UnityMonoBehaviour
	{
		public bool IsDisposed
		{
			get { return _disposed; }
		}

		[SerializeField,ReadOnlyField]
		private bool _disposed;

		protected void ResetDisposed()
		{
			_disposed = false;
		}

		/// <summary>
		/// Calls to it are dropped unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		protected void AssertNotDisposed()
		{
			if (_disposed)
				throw new System.ObjectDisposedException(name);
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				Dispose(true);
				_disposed = true;
			}
		}

		protected abstract void Dispose(bool disposing);
	}
}
