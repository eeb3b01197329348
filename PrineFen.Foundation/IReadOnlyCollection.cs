using System.Collections;
using System.Collections.Generic;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Interface that defines collection that can only be read.
	/// </summary>
	public interface IReadOnlyCollection<T>: IEnumerable<T>
	{
		/// <summary>
		/// Gets whether collection is empty.
		/// </summary>
		bool IsEmpty { get; }
		/// <summary>
		/// Gets items count in collection. Hint: use IsEmpty for empty checks in performance critical code.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Determines whether collection contains specified item.
		/// </summary>
		bool Contains(T item);
		/// <summary>
		/// Converts collection to array.
		/// </summary>
		T[] ToArray();
	}
}
