namespace PrineFen.Foundation.Serialization
{
    /// <summary>
    /// Base of the data node tree's nodes: classes, arrays and values.
    /// </summary>
    internal abstract class DataNode
    {
        protected DataNode() { }

        protected DataNode(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Walks the child nodes named by the '/'-separated path; null when one is missing.
        /// </summary>
        public IDataNode GetNodeByPath(string path)
        {
            IDataNode node = (IDataNode)this;
            foreach (var name in path.Split('/'))
            {
                node = node[name];
                if (node == null)
                    return null;
            }
            return node;
        }
    }
}
