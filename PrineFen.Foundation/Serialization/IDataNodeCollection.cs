using System.Collections.Generic;

namespace PrineFen.Foundation.Serialization
{
	/// <summary>
	/// Interface that defines the collection of data nodes.
	/// </summary>
	public interface IDataNodeCollection: IReadOnlyCollection<IDataNode>
	{
		/// <summary>
		/// Gets child node of the current node with the specified name. 
		/// Null will be returned if child node with specified name not found.
		/// </summary>
		IDataNode this[string name] { get; }

		/// <summary>
		/// Gets the immediate child node of the current element with the specified position of the child element in the object's child element collection. 
		/// Null will be returned if child node with specified index not found.
		/// </summary>
		IDataNode this[int index] { get; }

		/// <summary>
		/// Adds new child data node.
		/// </summary>
		void Add(IDataNode node);

		/// <summary>
		/// Removes data node that is has the same instance as specified node.
		/// </summary>
		void Remove(IDataNode node);

		/// <summary>
		/// Removes all the child nodes that have specified name.
		/// </summary>
		void Remove(string name);

		/// <summary>
		/// Determines whether child node with specified name exists.
		/// </summary>
		bool Contains(string name);

		/// <summary>
		/// Clears IDataNode collection. 
		/// </summary>
		void Clear();
	}
}
