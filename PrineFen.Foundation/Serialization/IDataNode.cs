using System.Collections.Generic;

namespace PrineFen.Foundation.Serialization
{
	/// <summary>
	/// Interface that defines the single node in data node tree.
	/// </summary>
	public interface IDataNode: IEnumerable<IDataNode>, INamedContext
	{
		/// <summary>
		/// Gets whether node is null.
		/// </summary>
		bool IsNull { get; }

		/// <summary>
		/// Gets whether node is empty (have no childs and attributes).
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Gets whether node contains array.
		/// </summary>
		bool IsArray { get; }

		/// <summary>
		/// Gets whether node contains class data (objects).
		/// </summary>
		bool IsClass { get; }

		/// <summary>
		/// Gets whether node contains single value.
		/// </summary>
		bool IsValue { get; }

		/// <summary>
		/// Gets count of child nodes.
		/// </summary>
		int ChildNodesCount { get; }

		/// <summary>
		/// Gets the immediate child node of the current element with the specified name. 
		/// Null will be returned if child node with specified name not found.
		/// </summary>
		IDataNode this[string name] { get; }

		/// <summary>
		/// Gets the immediate child node of the current element with the specified position of the child element in the object's child element collection. 
		/// Null will be returned if child node with specified index not found.
		/// </summary>
		IDataNode this[int index] { get; }

		/// <summary>
		/// Gets node content.
		/// </summary>
		IDataNodeValue Value { get; }

		/// <summary>
		/// Gets node attributes.
		/// </summary>
		IDataNodeAttributes Attributes { get; }

		/// <summary>
		/// Gets collection of child nodes.
		/// </summary>
		IDataNodeCollection ChildNodes { get; }

		/// <summary>
		/// Gets node by path.
		/// </summary>
		IDataNode GetNodeByPath(string path);
	}
}
