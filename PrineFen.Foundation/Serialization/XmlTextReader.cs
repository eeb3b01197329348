/*
 * Declares a DataReader-based reader whose Read takes a TextReader and returns an IDataNode.
 */
using System.IO;

namespace PrineFen.Foundation.Serialization
{
    internal sealed class XmlTextReader : DataReader
    {
        public XmlTextReader()
        {
        }

        public IDataNode Read(TextReader stream)
        {
            return null;
        }
    }
}
