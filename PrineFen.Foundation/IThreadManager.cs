using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Manages threads and provides access to main (UI) thread.
	/// </summary>
	public interface IThreadManager: IServiceManager, INamedContext
	{
		/// <summary>
		/// Gets collection of timed operations.
		/// </summary>
		ITimedOperationCollection TimedOperations { get; }
		/// <summary>
		/// Runs specified action on main (UI) thread.
		/// </summary>
		void RunOnMainThread(Action action);
		/// <summary>
		/// Runs specified action on thread from thread pool.
		/// </summary>
		void RunAsync(Action action);
		/// <summary>
		/// Removes all timed operations.
		/// </summary>
		void Clear();
	}
}
