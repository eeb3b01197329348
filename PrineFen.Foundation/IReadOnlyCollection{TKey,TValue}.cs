using System.Collections.Generic;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Interface that defines map (associative array) that can only be read.
	/// </summary>
	public interface IReadOnlyCollection<TKey, TValue> : IReadOnlyCollection<TValue>
	{
		/// <summary>
		/// Gets value by specified key.
		/// </summary>
		TValue this[TKey key] { get; }

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key whose value to get.</param>
		/// <returns>The value associated with the specified key, if the key is found.</returns>
		TValue GetValue(TKey key);

		/// <summary>
		/// Tries to get value by specified key.
		/// </summary>
		/// <returns>Returns false if value is not founded.</returns>
		bool TryGetValue(TKey key, out TValue result);

		/// <summary>
		/// Determines whether specified key is present.
		/// </summary>
		bool ContainsKey(TKey key);

		/// <summary>
		/// Determines whether specified value is present.
		/// </summary>
		bool ContainsValue(TValue value);
	}
}
