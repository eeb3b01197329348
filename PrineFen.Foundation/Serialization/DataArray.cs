/*
 * Ordered list of child nodes that forms the array kind of data node: the Is* flags report an
 * array, and Value, Attributes and GetNodeByPath throw InvalidOperationException. The node is its
 * own ChildNodes collection, so adding through node.ChildNodes, as DataReader does, appends to the
 * same list that the indexers, Count and enumeration read. Name lookups scan in insertion order
 * and act on the first match; duplicate names and repeated nodes are allowed.
 */
using PrineFen.Foundation.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PrineFen.Foundation.Serialization
{
    sealed class DataArray : DataNode, IDataNode, IDataNodeCollection, IReadOnlyCollection<IDataNode>
    {
        /// <summary>
        /// Starts with room for 16 children; the list grows past that as needed.
        /// </summary>
        private readonly List<IDataNode> _nodes = new List<IDataNode>( 16 );

        public DataArray()
        {
        }

        public DataArray( String name )
            : base( name )
        {
        }

        public bool IsNull
        {
            get { return false; }
        }

        public bool IsArray
        {
            get { return true; }
        }

        public bool IsClass
        {
            get { return false; }
        }

        public bool IsValue
        {
            get { return false; }
        }

        public int ChildNodesCount
        {
            get { return _nodes.Count; }
        }

        public IDataNodeValue Value
        {
            get { throw new InvalidOperationException(); }
        }

        public IDataNodeAttributes Attributes
        {
            get { throw new InvalidOperationException(); }
        }

        public IDataNodeCollection ChildNodes
        {
            // Returns this, so ChildNodesCount and Count always agree.
            get { return this; }
        }

        public IDataNode GetNodeByPath( string path )
        {
            throw new InvalidOperationException();
        }

        public IDataNode this[string name]
        {
            get
            {
                // A null name finds nothing and returns null rather than throwing; a missing name
                // also returns null.
                if (name != null)
                {
                    for (int i = 0; i < _nodes.Count; i++)
                    {
                        if (_nodes[i].Name == name)
                            return _nodes[i];
                    }
                }
                return null;
            }
        }

        public IDataNode this[int index]
        {
            // Position is insertion order; an out-of-range index throws
            // ArgumentOutOfRangeException from the list.
            get { return _nodes[index]; }
        }

        public void Add( IDataNode node )
        {
            // Rejecting null here means the name scans never meet a null node.
            if (node == null) {
                throw new ArgumentNullException( "node" );
            }
            _nodes.Add( node );
        }

        public void Remove( IDataNode node )
        {
            if (node != null)
                _nodes.Remove( node );
        }

        public void Remove( String name )
        {
            if (name != null)
            {
                for (int i = 0; i < _nodes.Count; i++)
                {
                    if (_nodes[i].Name == name)
                    {
                        // Returns after the first match, so later children with the same name
                        // remain.
                        _nodes.RemoveAt( i );
                        return;
                    }
                }
            }
        }

        public bool Contains( String name )
        {
            if (name != null)
            {
                for (int i = 0; i < _nodes.Count; i++)
                {
                    if (_nodes[i].Name == name)
                        return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            _nodes.Clear();
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public bool IsEmpty
        {
            get { return _nodes.Count == 0; }
        }

        public bool Contains( IDataNode item )
        {
            return _nodes.Contains( item );
        }

        public IDataNode[] ToArray()
        {
            // Copies into a new array, so later Add or Remove calls don't change it.
            return _nodes.ToArray();
        }

        public IEnumerator<IDataNode> GetEnumerator()
        {
            return (IEnumerator<IDataNode>)_nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)_nodes.GetEnumerator();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
