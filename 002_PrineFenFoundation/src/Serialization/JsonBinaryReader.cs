namespace PrineFen.Foundation.Serialization
{
    /// <summary>
    /// Adds no behaviour beyond JsonDataReader.
    /// </summary>
    sealed class JsonBinaryReader : JsonDataReader
    {
        public JsonBinaryReader()
        {
        }
    }
}
