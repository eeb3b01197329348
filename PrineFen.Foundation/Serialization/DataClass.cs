/*
 * Holds a set of child data nodes keyed by name and gives typed read and write access to them.
 * Each Get method looks a child up through GetChildByName and converts it through its
 * IDataNodeValue. It returns the caller's default when the child is missing or is the wrong kind
 * of node. Each Set method either rewrites an existing value child in place or adds a new
 * DataValue. Array setters reuse or create a DataArray whose elements are unnamed DataValues. The
 * object reports itself as a class node and serves as its own Attributes and ChildNodes views, all
 * backed by one dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineFen.Foundation.Serialization
{
    internal sealed class DataClass : DataNode, IDataNode, IEnumerable<IDataNode>, IEnumerable, INamedContext, IDataNodeCollection, IReadOnlyCollection<IDataNode>, IDataNodeAttributes
    {
        /// <summary>
        /// Every lookup, removal, count and enumeration goes through this one dictionary, keyed by
        /// each child's Name when it was added. 16 is only the starting capacity, not a limit.
        /// </summary>
        private readonly Dictionary<string, IDataNode> _nodes = new Dictionary<string, IDataNode>(16);

        public DataClass() { }

        public DataClass(string name) : base(name) { }

        #region IDataNode

        /// <summary>
        /// Of the four kind flags, only IsClass is true, so JsonHelpers.Serialize writes this node
        /// through its object branch.
        /// </summary>
        public bool IsNull { get { return false; } }

        public bool IsArray { get { return false; } }

        public bool IsClass { get { return true; } }

        public bool IsValue { get { return false; } }

        public int ChildNodesCount { get { return _nodes.Count; } }

        /// <summary>
        /// A class node has no scalar value, so reading this always throws; every getter here
        /// checks IsValue before touching Value.
        /// </summary>
        public IDataNodeValue Value { get { throw new InvalidOperationException(); } }

        /// <summary>
        /// Both views return this object, so Add, Remove or Clear called through ChildNodes act
        /// directly on _nodes.
        /// </summary>
        public IDataNodeAttributes Attributes { get { return this; } }

        public IDataNodeCollection ChildNodes { get { return this; } }

        #endregion

        #region IDataNodeGetSetValues

        /// <summary>
        /// Returns defaultValue when no child has this name or the child is an array or class. A
        /// value child also receives defaultValue to fall back on inside ToBoolean. A null name
        /// throws ArgumentNullException from GetChildByName.
        /// </summary>
        public bool GetBoolean(string name, bool defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToBoolean(defaultValue) : defaultValue;
        }

        /// <summary>
        /// An existing value child is rewritten in place and keeps its object identity. An existing
        /// array or class child under the same name is not replaced; it makes this throw
        /// InvalidOperationException. A new DataValue is added only when the name is unused.
        /// </summary>
        public void SetBoolean(string name, bool value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromBoolean(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Unlike the scalar getters, a missing or non-array child yields null rather than a
        /// default; defaultValue only fills single slots. For example, an array child holding a
        /// value, a nested class and a value gives a three-element array whose middle slot is
        /// defaultValue.
        /// </summary>
        public bool[] GetBooleanArray(string name, bool defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new bool[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToBoolean(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// An existing array child is reused by clearing it, so code holding that node sees the new
        /// contents. A non-array child under the name throws. The clear or add happens before
        /// values is enumerated, and each element is stored under an empty name, which
        /// JsonHelpers.Serialize writes inside arrays.
        /// </summary>
        public void SetBooleanArray(string name, bool[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Same lookup and fallback rules as GetBoolean; the conversion itself is left to ToChar.
        /// </summary>
        public char GetChar(string name, char defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToChar(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Updates a value child in place, throws for an array or class child of that name, and
        /// otherwise adds a new DataValue.
        /// </summary>
        public void SetChar(string name, char value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromChar(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Returns null for a missing or non-array child; elements that are not value nodes become
        /// defaultValue.
        /// </summary>
        public char[] GetCharArray(string name, char defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new char[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToChar(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Clears and refills an existing array child or adds a new one; each char becomes one
        /// unnamed DataValue, in input order.
        /// </summary>
        public void SetCharArray(string name, char[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// ToByte is consulted only when a value child exists under the name; otherwise
        /// defaultValue comes back untouched.
        /// </summary>
        public byte GetByte(string name, byte defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToByte(defaultValue) : defaultValue;
        }

        /// <summary>
        /// A DataValue is created only for an unused name, so a second call with the same name
        /// rewrites that same DataValue.
        /// </summary>
        public void SetByte(string name, byte value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromByte(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// An empty array child gives an empty byte array, not null; null only means the child is
        /// absent or not an array.
        /// </summary>
        public byte[] GetByteArray(string name, byte defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new byte[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToByte(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Writes one element per byte. A 3-byte input leaves the array child with exactly 3
        /// unnamed elements, because earlier elements are cleared first.
        /// </summary>
        public void SetByteArray(string name, byte[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Same fallback as GetByte, converting with ToSByte.
        /// </summary>
        public sbyte GetSByte(string name, sbyte defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToSByte(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Throws InvalidOperationException if the name already holds an array or class node.
        /// </summary>
        public void SetSByte(string name, sbyte value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromSByte(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// The result length equals the child collection's count; each slot that is not a value
        /// node holds defaultValue.
        /// </summary>
        public sbyte[] GetSByteArray(string name, sbyte defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new sbyte[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToSByte(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Replaces rather than appends: any earlier elements of an existing array child are
        /// removed first.
        /// </summary>
        public void SetSByteArray(string name, sbyte[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToInt16 gets the same default.
        /// </summary>
        public short GetInt16(string name, short defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToInt16(defaultValue) : defaultValue;
        }

        /// <summary>
        /// In-place update for a value child; a new DataValue only when the name is free.
        /// </summary>
        public void SetInt16(string name, short value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromInt16(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Null when absent or not an array, otherwise one short per element with defaultValue for
        /// non-value elements.
        /// </summary>
        public short[] GetInt16Array(string name, short defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new short[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToInt16(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Creates the DataArray on first use, so later calls with the same name refill that same
        /// node.
        /// </summary>
        public void SetInt16Array(string name, short[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToUInt16 gets the same default.
        /// </summary>
        public ushort GetUInt16(string name, ushort defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToUInt16(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Throws rather than overwriting when the name holds an array or class.
        /// </summary>
        public void SetUInt16(string name, ushort value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromUInt16(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Each element is converted on its own, so one non-value element does not affect the
        /// others.
        /// </summary>
        public ushort[] GetUInt16Array(string name, ushort defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new ushort[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToUInt16(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Clears or adds the array node, then appends one unnamed DataValue per ushort.
        /// </summary>
        public void SetUInt16Array(string name, ushort[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToInt32 gets the same default.
        /// </summary>
        public int GetInt32(string name, int defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToInt32(defaultValue) : defaultValue;
        }

        /// <summary>
        /// A value child keeps its identity and only its content changes through FromInt32.
        /// </summary>
        public void SetInt32(string name, int value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromInt32(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// For an array child of a value, a value and a nested class, the result is two converted
        /// ints followed by defaultValue.
        /// </summary>
        public int[] GetInt32Array(string name, int defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new int[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToInt32(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Same replace-on-write rule as SetBooleanArray, with int elements.
        /// </summary>
        public void SetInt32Array(string name, int[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToUInt32 gets the same default.
        /// </summary>
        public uint GetUInt32(string name, uint defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToUInt32(defaultValue) : defaultValue;
        }

        /// <summary>
        /// In-place update for a value child, InvalidOperationException for any other kind of
        /// existing child.
        /// </summary>
        public void SetUInt32(string name, uint value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromUInt32(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Null for an absent or non-array child; never a partly filled array.
        /// </summary>
        public uint[] GetUInt32Array(string name, uint defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new uint[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToUInt32(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Existing array elements are cleared before the uint values are appended.
        /// </summary>
        public void SetUInt32Array(string name, uint[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToInt64 gets the same default.
        /// </summary>
        public long GetInt64(string name, long defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToInt64(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Adds a DataValue only when the name is unused.
        /// </summary>
        public void SetInt64(string name, long value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromInt64(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Converts each element through ToInt64 with defaultValue.
        /// </summary>
        public long[] GetInt64Array(string name, long defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new long[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToInt64(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Refills or creates the named array child with unnamed long elements.
        /// </summary>
        public void SetInt64Array(string name, long[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToUInt64 gets the same default.
        /// </summary>
        public ulong GetUInt64(string name, ulong defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToUInt64(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Throws when the name holds an array or class node instead of a value.
        /// </summary>
        public void SetUInt64(string name, ulong value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromUInt64(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Null when absent or not an array; otherwise one ulong per element.
        /// </summary>
        public ulong[] GetUInt64Array(string name, ulong defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new ulong[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToUInt64(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Clears an existing array child first, so its length afterwards equals values.Length.
        /// </summary>
        public void SetUInt64Array(string name, ulong[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToSingle gets the same default.
        /// </summary>
        public float GetSingle(string name, float defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToSingle(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Rewrites a value child through FromSingle, or adds a new DataValue.
        /// </summary>
        public void SetSingle(string name, float value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromSingle(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Slots for non-value elements hold defaultValue.
        /// </summary>
        public float[] GetSingleArray(string name, float defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new float[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToSingle(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Appends one unnamed float DataValue per input element after the clear or add.
        /// </summary>
        public void SetSingleArray(string name, float[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        public double GetDouble(string name, double defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToDouble(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Throws InvalidOperationException for an existing array or class child.
        /// </summary>
        public void SetDouble(string name, double value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromDouble(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Null for an absent or non-array child; otherwise doubles converted element by element.
        /// </summary>
        public double[] GetDoubleArray(string name, double defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new double[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToDouble(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Same replace-on-write rule as the other array setters.
        /// </summary>
        public void SetDoubleArray(string name, double[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToDecimal gets the same
        /// default.
        /// </summary>
        public decimal GetDecimal(string name, decimal defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToDecimal(defaultValue) : defaultValue;
        }

        /// <summary>
        /// In-place update of a value child via FromDecimal; otherwise a new DataValue.
        /// </summary>
        public void SetDecimal(string name, decimal value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromDecimal(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// A two-element array child of a value and a class yields the converted decimal followed
        /// by defaultValue.
        /// </summary>
        public decimal[] GetDecimalArray(string name, decimal defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new decimal[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToDecimal(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Clears or creates the array node before appending the decimals.
        /// </summary>
        public void SetDecimalArray(string name, decimal[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Missing or non-value child gives defaultValue; otherwise ToDateTime gets the same
        /// default.
        /// </summary>
        public DateTime GetDateTime(string name, DateTime defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToDateTime(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Throws when the name is taken by a non-value node.
        /// </summary>
        public void SetDateTime(string name, DateTime value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromDateTime(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Each non-value element becomes defaultValue.
        /// </summary>
        public DateTime[] GetDateTimeArray(string name, DateTime defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new DateTime[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToDateTime(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Each DateTime is stored as its own unnamed DataValue.
        /// </summary>
        public void SetDateTimeArray(string name, DateTime[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// An absent child gives defaultValue, which may itself be null.
        /// </summary>
        public string GetString(string name, string defaultValue)
        {
            var item = GetChildByName(name);
            return (item != null && item.IsValue) ? item.Value.ToString(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Rewrites a value child through FromString, or adds a new DataValue holding value.
        /// </summary>
        public void SetString(string name, string value)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsValue) { node.Value.FromString(value); }
                else { throw new InvalidOperationException(); }
            }
            else { Add(new DataValue(name, value)); }
        }

        /// <summary>
        /// Null when the child is missing or not an array; non-value elements take defaultValue.
        /// </summary>
        public string[] GetStringArray(string name, string defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new string[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    array[index] = (childNode != null && childNode.IsValue) ? childNode.Value.ToString(defaultValue) : defaultValue;
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Refills or creates the array child with one unnamed DataValue per string.
        /// </summary>
        public void SetStringArray(string name, string[] values)
        {
            var node = GetChildByName(name);
            if (node != null)
            {
                if (node.IsArray) { node.ChildNodes.Clear(); }
                else { throw new InvalidOperationException(); }
            }
            else
            {
                node = new DataArray(name);
                Add(node);
            }
            foreach (var value in values) { node.ChildNodes.Add(new DataValue(string.Empty, value)); }
        }

        /// <summary>
        /// Parses the child's text form with Enum.Parse, which is case-sensitive here and also
        /// accepts numeric text, so "2" gives the value 2 even if no member has it. Any exception
        /// falls back to defaultValue, such as an unknown name, null text or an enumType that is
        /// not an enum. The result is boxed as Object.
        /// </summary>
        public Object GetEnum(string name, Type enumType, Object defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsValue)
            {
                try { return Enum.Parse(enumType, item.Value.ToString()); }
                catch { return defaultValue; }
            }
            return defaultValue;
        }

        /// <summary>
        /// Each element is parsed on its own, so one bad element becomes defaultValue without
        /// failing the rest. As with the other array getters, a missing or non-array child returns
        /// null.
        /// </summary>
        public Object[] GetEnumArray(string name, Type enumType, Object defaultValue)
        {
            var item = GetChildByName(name);
            if (item != null && item.IsArray)
            {
                var childNodes = item.ChildNodes;
                var array = new Object[childNodes.Count];
                for (int index = 0; index < array.Length; ++index)
                {
                    var childNode = childNodes[index];
                    if (childNode != null && childNode.IsValue)
                    {
                        try { array[index] = Enum.Parse(enumType, childNode.Value.ToString()); }
                        catch { array[index] = defaultValue; }
                    }
                    else { array[index] = defaultValue; }
                }
                return array;
            }
            return null;
        }

        #endregion

        #region IDataNodeCollection

        /// <summary>
        /// A missing name gives null here instead of throwing, unlike the int indexer; a null name
        /// still throws ArgumentNullException.
        /// </summary>
        public IDataNode this[string name] { get { return GetChildByName(name); } }

        /// <summary>
        /// Walks the dictionary's values, counting index down to zero, so the cost grows with the
        /// index. Positions follow the same enumeration order as GetEnumerator and ToArray. For
        /// example, with children a, b and c enumerated in that order, index 2 steps past a and b
        /// and returns c.
        /// </summary>
        public IDataNode this[int index]
        {
            get
            {
                // The range is checked first, so any index from 0 to Count - 1 is reached by the
                // walk below.
                if (index < 0 || index >= _nodes.Count) { throw new IndexOutOfRangeException(); }
                foreach (var node in _nodes.Values)
                {
                    if (index == 0) { return node; }
                    --index;
                }
                return null;
            }
        }

        /// <summary>
        /// The child is keyed by node.Name at this moment. A name already present makes
        /// Dictionary.Add throw ArgumentException, and a null Name throws ArgumentNullException.
        /// The typed setters add new children through this path.
        /// </summary>
        public void Add(IDataNode node)
        {
            if (node == null) { throw new ArgumentNullException("node"); }
            _nodes.Add(node.Name, node);
        }

        /// <summary>
        /// Removes whatever child is stored under node.Name, even if it is a different node object
        /// with the same name; a null node is ignored.
        /// </summary>
        public void Remove(IDataNode node) { if (node != null) { _nodes.Remove(node.Name); } }

        /// <summary>
        /// Null and unknown names are ignored silently, unlike the getters, which throw on a null
        /// name.
        /// </summary>
        public void Remove(string name) { if (name != null) { _nodes.Remove(name); } }
        
        /// <summary>
        /// A null name returns false instead of throwing.
        /// </summary>
        public bool Contains(string name) { return (name != null && _nodes.ContainsKey(name)); }

        public void Clear() { _nodes.Clear(); }

        public int Count { get { return _nodes.Count; } }
        
        public bool IsEmpty { get { return (_nodes.Count == 0); } }

        /// <summary>
        /// Searches by node object rather than by name, using the dictionary's value scan with
        /// default equality, so the cost grows with Count.
        /// </summary>
        public bool Contains(IDataNode item) { return _nodes.ContainsValue(item); }

        /// <summary>
        /// A copy in enumeration order; later changes to this class do not alter the returned
        /// array.
        /// </summary>
        public IDataNode[] ToArray()
        {
            var array = new IDataNode[_nodes.Count];
            _nodes.Values.CopyTo(array, 0);
            return array;
        }
        #endregion

        #region IEnumerable<IDataNode>

        /// <summary>
        /// Enumerates the dictionary values directly, so adding or removing children during a
        /// foreach makes the enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<IDataNode> GetEnumerator()
        {
            return _nodes.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _nodes.Values.GetEnumerator();
        }

        #endregion

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Central lookup for every getter, setter and the name indexer. It rejects a null name
        /// with ArgumentNullException and maps a missing name to null, which callers treat as
        /// absent.
        /// </summary>
        private IDataNode GetChildByName(string name)
        {
            if (name == null) { throw new ArgumentNullException("name"); }
            IDataNode childNode;
            return (_nodes.TryGetValue(name, out childNode) ? childNode : null);
        }
    }
}
