/*
 * Builds a node by passing a StreamReader over the binary reader's base stream to
 * Json.DeserializeNode; the reader's own methods aren't used.
 */
namespace PrineFen.Foundation.Serialization
{
    sealed class JsonBinaryReader : JsonDataReader
    {
        public JsonBinaryReader()
        {
        }

        // The bytes are the document's UTF-8 text.
        public IDataNode Read(System.IO.BinaryReader stream)
        {
            return Json.DeserializeNode(new System.IO.StreamReader(stream.BaseStream, System.Text.Encoding.UTF8));
        }
    }
}
