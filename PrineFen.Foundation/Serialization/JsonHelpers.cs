/*
 * Writes a data node tree as compact JSON to a TextWriter, with Serialize calling itself for each
 * child. Each node is tested in turn as null, value, array and finally object, so a node that is
 * none of the first three is written as an object of its named children. No whitespace is emitted.
 * For example, a class with value a = 1 and an array b of strings x and y becomes
 * {"a":1,"b":["x","y"]}.
 */
using System.IO;

namespace PrineFen.Foundation.Serialization
{
    internal static class JsonHelpers
    {
        public static void Serialize(IDataNode node, TextWriter stream)
        {
            if (node.IsNull) { stream.Write("null"); }
            else if (node.IsValue)
            {
                // Only string-typed values are quoted and escaped; booleans are written as true or
                // false, and every other type is written bare with invariant formatting, so numbers
                // use '.' whatever the writer's culture.
                if (node.Value.GetTypeCode() == System.TypeCode.String)
                {
                    // Strings are formatted with the writer's own provider. The value must
                    // implement IConvertible, or this cast throws InvalidCastException.
                    string text = ((System.IConvertible)node.Value).ToString(stream.FormatProvider);
                    stream.Write('"');
                    for (int index = 0; index < text.Length; index++)
                    {
                        // These seven characters get short escapes, other control characters below
                        // 0x20 a \u escape; every other character is copied through as is.
                        switch (text[index])
                        {
                            case '\t':
                                stream.Write("\\t");
                                break;
                            case '\r':
                                stream.Write("\\r");
                                break;
                            case '\n':
                                stream.Write("\\n");
                                break;
                            case '\b':
                                stream.Write("\\b");
                                break;
                            case '\f':
                                stream.Write("\\f");
                                break;
                            case '"':
                                stream.Write("\\\"");
                                break;
                            case '\\':
                                stream.Write("\\\\");
                                break;
                            default:
                                if (text[index] < ' ') { stream.Write("\\u" + ((int)text[index]).ToString("x4")); }
                                else { stream.Write(text[index]); }
                                break;
                        }
                    }
                    stream.Write('"');
                }
                else if (node.Value.Data is bool) { stream.Write((bool)node.Value.Data ? "true" : "false"); }
                else { stream.Write(((System.IConvertible)node.Value).ToString(System.Globalization.NumberFormatInfo.InvariantInfo)); }
            }
            else if (node.IsArray)
            {
                // flag marks the first element so that commas go only between elements. Elements
                // are written whatever their names, so the empty-named items DataClass puts in
                // arrays are kept.
                bool flag = true;
                stream.Write('[');
                foreach (IDataNode childNode in node)
                {
                    if (flag) { flag = false; }
                    else { stream.Write(','); }
                    Serialize(childNode, stream);
                }
                stream.Write(']');
            }
            else
            {
                bool flag = true;
                stream.Write('{');
                foreach (IDataNode childNode in node)
                {
                    // Children with a null or empty name are skipped, and no comma is written for
                    // them, so the object never has a member without a key.
                    if (!string.IsNullOrEmpty(childNode.Name))
                    {
                        if (flag) { flag = false; }
                        else { stream.Write(','); }
                        stream.Write('"');
                        // Member names escape only quotes and backslashes.
                        stream.Write(childNode.Name.Replace("\\", "\\\\").Replace("\"", "\\\""));
                        stream.Write('"');
                        stream.Write(':');
                        Serialize(childNode, stream);
                    }
                }
                stream.Write('}');
            }
        }
    }
}
