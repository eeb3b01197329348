/*
 * Converts JSON between text, byte arrays and IDataNode trees. The string and byte[] overloads
 * only wrap their input in a reader and forward to the TextReader or BinaryReader overloads.
 * Parsing text into nodes is done by JsonTextReader, and parsing bytes by JsonBinaryReader.
 * Writing nodes out is passed to JsonHelpers. JsonTextReader scans one character at a time. It
 * keeps its parse state in fields, uses a stack of open containers, and builds nodes through the
 * CreateClass, CreateArray and CreateValue calls of its base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;

namespace PrineFen.Foundation.Serialization
{
    /// <summary>
    /// Thrown by JsonTextReader for unmatched closing brackets, unclosed quotes and input that ends
    /// just after a backslash.
    /// </summary>
    public class JsonException : Exception
    {
        public JsonException()
        {
        }

        public JsonException(string message)
            : base(message)
        {
        }
    }

    public static class Json
    {
        #region string

        public static T Deserialize<T>(string text) where T : new()
        {
            if (text == null) throw new ArgumentNullException("text");
            // The null check runs before any reader is created, so a null argument gives
            // ArgumentNullException naming "text" and never reaches the parser.
            using (StringReader sr = new StringReader(text))
            {
                return Deserialize<T>(sr);
            }
        }

        public static object Deserialize(string text, Type type)
        {
            if (text == null) throw new ArgumentNullException("text");
            using (StringReader sr = new StringReader(text))
            {
                return Json.Deserialize(sr, type);
            }
        }

        public static IDataNode DeserializeNode(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            // Forwards to the TextReader overload, so the result is the root node built by a new
            // JsonTextReader.
            using (StringReader sr = new StringReader(text))
            {
                return DeserializeNode(sr);
            }
        }

        public static string SerializeNode(IDataNode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            // The writer's FormatProvider is the invariant culture, so any formatting done through
            // that writer's provider does not follow the current thread culture.
            using (StringWriter sw = new StringWriter(NumberFormatInfo.InvariantInfo))
            {
                JsonHelpers.Serialize(node, sw);
                return sw.ToString();
            }
        }

        #endregion

        #region byte[]

        public static T Deserialize<T>(byte[] data) where T : new()
        {
            if (data == null) throw new ArgumentNullException("data");
            // The bytes are handed to the BinaryReader overloads, so they reach JsonBinaryReader
            // and not the character-by-character text parser.
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    return Deserialize<T>(br);
                }
            }
        }

        public static object Deserialize(byte[] data, Type type)
        {
            if (data == null) throw new ArgumentNullException("data");
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    return Json.Deserialize(br, type);
                }
            }
        }

        public static IDataNode DeserializeNode(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    return DeserializeNode(br);
                }
            }
        }

        #endregion

        #region TextReader

        public static T Deserialize<T>(TextReader stream) where T : new()
        {
            if (stream == null) throw new ArgumentNullException("stream");
            throw new NotImplementedException();
        }

        public static object Deserialize(TextReader stream, Type type)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            throw new NotImplementedException();
        }

        public static IDataNode DeserializeNode(TextReader stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // A fresh reader is made for each call, so no parse state is shared between calls or
            // threads.
            JsonTextReader reader = new JsonTextReader();
            return reader.Read(stream);
        }

        /// <summary>
        /// The caller keeps ownership of stream: this method writes to it but never disposes it.
        /// </summary>
        public static void SerializeNode(IDataNode node, TextWriter stream)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (stream == null) throw new ArgumentNullException("stream");
            JsonHelpers.Serialize(node, stream);
        }

        #endregion

        #region BinaryReader

        public static T Deserialize<T>(BinaryReader stream) where T : new()
        {
            if (stream == null) throw new ArgumentNullException("stream");
            throw new NotImplementedException();
        }

        public static object Deserialize(BinaryReader stream, Type type)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            throw new NotImplementedException();
        }

        public static IDataNode DeserializeNode(BinaryReader stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            // As with text, each call gets its own JsonBinaryReader.
            JsonBinaryReader reader = new JsonBinaryReader();
            return reader.Read(stream);
        }

        #endregion
    }

    /// <summary>
    /// Turns JSON text into an IDataNode tree in a single pass. Brackets open and close container
    /// nodes. Colons turn the collected token into a member name. Commas and closing brackets flush
    /// the pending token as a value node into the current container.
    /// </summary>
    internal sealed class JsonTextReader : JsonDataReader
    {
        public JsonTextReader()
        {
        }

        public IDataNode Read(TextReader stream)
        {
            // Read resets every piece of parse state first, so a single instance can parse more
            // than one stream in turn.
            _stack.Clear();
            _context = null;

            _token.Length = 0;
            _tokenName.Length = 0;

            this._quoteMode = false;
            this._tokenIsString = false;

            int ch;
            while ((ch = stream.Read()) != -1)
            {
                switch (ch)
                {
                    // Outside quotes, the text collected before the colon becomes the container's
                    // name. For a root or array element it is empty.
                    case '{':
                        if (_quoteMode)
                        {
                            _token.Append((char)ch);
                        }
                        else
                        {
                            string name = _tokenName.ToString().Trim();
                            // For the first bracket _context is still null, so the root container
                            // is created with no parent.
                            var node = CreateClass(name, _context);
                            _stack.Push(node);
                            _context = node;
                            _tokenName.Length = 0;
                            _token.Length = 0;
                        }
                        break;
                    case '[':
                        if (_quoteMode)
                        {
                            _token.Append((char)ch);
                        }
                        else
                        {
                            string name = _tokenName.ToString().Trim();
                            var node = CreateArray(name, _context);
                            _stack.Push(node);
                            _context = node;
                            _tokenName.Length = 0;
                            _token.Length = 0;
                        }
                        break;
                    // ']' and '}' are handled alike: either one closes whatever container is on
                    // top of the stack.
                    case ']':
                    case '}':
                        if (_quoteMode)
                        {
                            _token.Append((char)ch);
                        }
                        else
                        {
                            if (_stack.Count == 0)
                                throw new JsonException("Too many closing brackets");
                            _stack.Pop();
                            // AddValue runs before _context moves to the parent, so a trailing
                            // scalar lands in the container being closed. For {"a":1}, the value
                            // "1" with name "a" is added to the root here.
                            AddValue();
                            // Once the stack is empty, _context keeps pointing at the root that
                            // was just closed, and Read returns that root.
                            if (_stack.Count > 0) _context = _stack.Peek();
                            _tokenName.Length = 0;
                            _token.Length = 0;
                            this._tokenIsString = false;
                        }
                        break;
                    // Whatever was collected so far is the member name. _tokenIsString is cleared
                    // so that a quoted name does not mark the following value as a string.
                    case ':':
                        if (_quoteMode)
                        {
                            _token.Append((char)ch);
                        }
                        else
                        {
                            _tokenName.Length = 0;
                            _tokenName.Append(_token);
                            _token.Length = 0;
                            this._tokenIsString = false;
                        }
                        break;
                    case '\"':
                    case '\'':
                        if (_quoteMode)
                        {
                            // Only the quote character that opened the string closes it, so "it's"
                            // keeps its apostrophe.
                            if (_quoteCh == ch)
                                _quoteMode = false;
                            else
                                _token.Append((char)ch);
                        }
                        else
                        {
                            _quoteMode = true;
                            _quoteCh = ch;
                            // The flag stays set after the closing quote until a comma or closing
                            // bracket. That is how "" still yields an empty string value.
                            _tokenIsString = true;
                        }
                        break;
                    case ',':
                        if (_quoteMode)
                        {
                            _token.Append((char)ch);
                        }
                        else
                        {
                            AddValue();
                            _tokenName.Length = 0;
                            _token.Length = 0;
                            this._tokenIsString = false;
                        }
                        break;
                    // Spaces and tabs are kept only inside quotes. Outside quotes they are
                    // dropped, which also removes padding around barewords.
                    case '\t':
                    case ' ':
                        if (_quoteMode)
                            _token.Append((char)ch);
                        break;
                    case '\\':
                        ReadEscapeData(stream);
                        break;
                    // Line breaks are dropped even inside quotes. A newline inside a string value
                    // has to be written as \n.
                    case '\n':
                        break;
                    case '\r':
                        break;
                    default:
                        _token.Append((char)ch);
                        break;
                }
            }
            // Reaching the end while a quote is still open is an error. Unclosed brackets are not
            // checked; the outermost node is simply returned.
            if (_quoteMode)
                throw new JsonException("Quotation marks seem to be messed up");
            // Returns null when the input held no '{' or '['.
            return _context;
        }

        /// <summary>
        /// Handles the character after a backslash, which is read directly from the stream. The end
        /// of the stream at this point throws JsonException.
        /// </summary>
        private void ReadEscapeData(TextReader stream)
        {
            int ch;
            if ((ch = stream.Read()) != -1)
            {
                // Outside quotes the escaped character is read and then discarded.
                if (_quoteMode)
                {
                    switch (ch)
                    {
                        case 't':
                            _token.Append('\t');
                            break;
                        case 'r':
                            _token.Append('\r');
                            break;
                        case 'n':
                            _token.Append('\n');
                            break;
                        case 'b':
                            _token.Append('\b');
                            break;
                        case 'f':
                            _token.Append('\f');
                            break;
                        case 'u':
                            {
                                char[] hex = new char[4];
                                if (stream.Read(hex, 0, hex.Length) == hex.Length)
                                {
                                    int value;
                                    // If the four characters are not valid hex, nothing is
                                    // appended and parsing carries on.
                                    if (Int32.TryParse(new string(hex), NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out value))
                                    {
                                        _token.Append((char)value);
                                    }
                                }
                                else
                                {
                                    throw new JsonException("Unexpected end of stream");
                                }
                            }
                            break;
                        // Any other escaped character is appended as is, so \" gives ", \\ gives \
                        // and \/ gives /.
                        default:
                            _token.Append((char)ch);
                            break;
                    }
                    return;
                }
            }
            else
            {
                throw new JsonException("Unexpected end of stream");
            }
        }

        private void AddValue()
        {
            // An empty token adds nothing. That happens after a closed object, or with a trailing
            // comma. An empty quoted string "" still produces a value node.
            if (_token.Length > 0 || this._tokenIsString)
            {
                // The name is trimmed but the value is not, so spaces inside a quoted value
                // survive.
                string name = _tokenName.ToString().Trim();
                string value = _token.ToString();
                if (this._tokenIsString)
                {
                    CreateValue(name, value, TypeCode.String, _context);
                }
                else if (value == "null")
                {
                    // A bare null becomes a DBNull-typed node with a null value, unless the base's
                    // IgnoreNullValues is set, in which case it is skipped.
                    if (!IgnoreNullValues)
                        CreateValue(name, null, TypeCode.DBNull, _context);
                }
                else if (value == "true" || value == "false")
                {
                    CreateValue(name, value, TypeCode.Boolean, _context);
                }
                else
                {
                    // Numbers and any other barewords go through as their raw text with
                    // TypeCode.Object. For example, 12.5 is passed as the string "12.5".
                    CreateValue(name, value, TypeCode.Object, _context);
                }
            }
        }

        /// <summary>
        /// The container that currently receives new nodes; after the last closing bracket it is
        /// the root.
        /// </summary>
        private IDataNode _context;
        private bool _quoteMode;
        /// <summary>
        /// The opening quote character, kept as the int returned by TextReader.Read.
        /// </summary>
        private int _quoteCh;
        private bool _tokenIsString;
        /// <summary>
        /// Holds the open containers, innermost on top. 16 is only the starting capacity, not a
        /// depth limit.
        /// </summary>
        private Stack<IDataNode> _stack = new Stack<IDataNode>(16);
        private StringBuilder _token = new StringBuilder(256);
        private StringBuilder _tokenName = new StringBuilder(32);
    }
}
