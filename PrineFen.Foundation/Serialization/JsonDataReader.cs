/*
 * Abstract JSON reader base whose IgnoreNullValues flag starts out true.
 */
namespace PrineFen.Foundation.Serialization
{
    internal abstract class JsonDataReader : DataReader
    {
        public bool IgnoreNullValues { get; set; } = true;

        protected JsonDataReader() { }
    }
}
