using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Provides a mechanism for executing a repetitive operation on a background thread.
	/// </summary>
	public interface ITimedOperation: IDisposable
	{
		/// <summary>
		/// Gets or sets a value indicating whether this operation is started.
		/// </summary>
		bool Enabled { get; set; }
		/// <summary>
		/// Gets the timeout after which operation should be done.
		/// </summary>
		TimeSpan RepeatTimeout { get; }
		/// <summary>
		/// Gets the minimum timeout after which operation should ready to be executed (it will not execute because operation not ended yet).
		/// </summary>
		TimeSpan MinRepeatTimeout { get; }
		/// <summary>
		/// Executes an operation.
		/// Run should be used when Enabled = false.
		/// </summary>
		void Run();
		/// <summary>
		/// Resets operation <see cref="RepeatTimeout"/> timer.
		/// </summary>
		void ResetTimer();
	}

	/// <summary>
	/// A timed operation whose async operation gives a result of type T.
	/// </summary>
	public interface ITimedOperation<T> : ITimedOperation
	{
	}
}
