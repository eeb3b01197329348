using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Defines a collection of timed operations.
	/// </summary>
	public interface ITimedOperationCollection
	{
		/// <summary>
		/// Creates and adds new operation to the collection.
		/// Created operation should be explicitly started using <code>ITimedOperation.Enabled = true;</code>.
		/// </summary>
		/// <param name="repeatTimeout">Timeout after which operation should be done.</param>
		/// <param name="minRepeatTimeout">Minimum timeout after which operation is ready to be executed (it will not execute because operation not ended yet).</param>
		/// <param name="op">The operation that will be executed.</param>
		ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Action op);

		/// <summary>
		/// Creates and adds new operation to the collection.
		/// Created operation should be explicitly started using <code>ITimedOperation.Enabled = true;</code>.
		/// </summary>
		/// <param name="repeatTimeout">Timeout after which operation should be done.</param>
		/// <param name="minRepeatTimeout">Minimum timeout after which operation is ready to be executed (it will not execute because operation not ended yet).</param>
		/// <param name="op">Async operation that will be executed.</param>
		/// <param name="opComplete">Operation that will be called when async operation completed.</param>
		ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle> op, Action opComplete);

		/// <summary>
		/// Creates and adds new operation to the collection.
		/// Created operation should be explicitly started using <code>ITimedOperation.Enabled = true;</code>.
		/// </summary>
		/// <param name="repeatTimeout">Timeout after which operation should be done.</param>
		/// <param name="minRepeatTimeout">Minimum timeout after which operation is ready to be executed (it will not execute because operation not ended yet).</param>
		/// <param name="op">Async operation that will be executed.</param>
		/// <param name="opSuccess">Operation that will be called when async operation succeeded.</param>
		/// <param name="opError">Operation that will be called when async operation failed.</param>
		ITimedOperation Create(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncOperation> op, Action opSuccess, Action<IAsyncOperation> opError);

		/// <summary>
		/// Creates and adds new operation to the collection.
		/// Created operation should be explicitly started using <code>ITimedOperation.Enabled = true;</code>.
		/// </summary>
		/// <param name="repeatTimeout">Timeout after which operation should be done.</param>
		/// <param name="minRepeatTimeout">Minimum timeout after which operation is ready to be executed (it will not execute because operation not ended yet).</param>
		/// <param name="op">Async operation that will be executed.</param>
		/// <param name="opComplete">Operation that will be called when async operation completed.</param>
		ITimedOperation<T> Create<T>(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncWaitHandle<T>> op, Action<T> opComplete);

		/// <summary>
		/// Creates and adds new operation to the collection.
		/// Created operation should be explicitly started using <code>ITimedOperation.Enabled = true;</code>.
		/// </summary>
		/// <param name="repeatTimeout">Timeout after which operation should be done.</param>
		/// <param name="minRepeatTimeout">Minimum timeout after which operation is ready to be executed (it will not execute because operation not ended yet).</param>
		/// <param name="op">Async operation that will be executed.</param>
		/// <param name="opSuccess">Operation that will be called when async operation succeeded.</param>
		/// <param name="opError">Operation that will be called when async operation failed.</param>
		ITimedOperation<T> Create<T>(TimeSpan repeatTimeout, TimeSpan minRepeatTimeout, Func<IAsyncOperation<T>> op, Action<T> opSuccess, Action<IAsyncOperation> opError);
	}
}
