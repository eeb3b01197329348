using System.Collections.Generic;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Interface that defines a list items that can only read.
	/// </summary>
	public interface IReadOnlyList<T>: IReadOnlyCollection<T>
	{
		/// <summary>
		/// Gets element at the specified index.
		/// </summary>
		T this[int index] { get; }
	}
}
