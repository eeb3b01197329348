/*
 * Lets an object load its state from raw JSON text or from an already parsed data node.
 */
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    public interface IJsonSerializable
    {
        void FromJson(string jsonData);

        void FromNode(IDataNode node);
    }
}
