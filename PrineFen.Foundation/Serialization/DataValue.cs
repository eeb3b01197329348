/*
 * Holds one scalar in a node tree as a boxed value plus the TypeCode it was stored under, and the
 * two fields are always written together. The typed constructors route through the matching From
 * setter, while the text constructor parses first and then tags. Each To getter with a fallback
 * unboxes directly when the tag matches, otherwise runs Convert with invariant formatting and
 * turns any exception into the fallback. The IConvertible members convert without a fallback, so
 * they throw instead. Navigation members answer as a childless leaf: some return null, zero or
 * false, and the rest throw InvalidOperationException.
 */
namespace PrineFen.Foundation.Serialization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Leaf node holding one scalar together with the TypeCode it was stored as. Typed getters
    /// return a fallback instead of throwing.
    /// </summary>
    internal sealed class DataValue : DataNode, IDataNode, IDataNodeValue, IConvertible
    {
        /// <summary>
        /// This constructor is used by the text reader. DBNull drops the value; Boolean, Char,
        /// numbers and dates parse the text invariantly, and text that does not parse throws.
        /// Everything else keeps the raw string under the given code.
        /// </summary>
        public DataValue(string name, string value, TypeCode typeCode)
            : base(name)
        {
            if (typeCode == TypeCode.DBNull)
            {
                // The tag is still set to DBNull below, so IsNull reports true for this node.
                this._value = null;
            }
            else if (typeCode == TypeCode.Boolean)
            {
                // The text reader only passes "true" or "false" here; any other text would throw
                // from the constructor rather than fall back.
                this._value = Convert.ToBoolean(value, NumberFormatInfo.InvariantInfo);
            }
            else if (typeCode >= TypeCode.Char && typeCode <= TypeCode.DateTime)
            {
                // TypeCode runs Char, SByte, Byte, Int16 through Decimal, then DateTime, so String
                // falls outside this range. For example, "42" with Int32 is stored as a boxed int
                // 42, and ToInt32 then takes its unboxing fast path.
                this._value = Convert.ChangeType(value, typeCode, CultureInfo.InvariantCulture);
            }
            else
            {
                // Empty, Object and String land here, so numbers tagged Object stay text and are
                // parsed again on every typed read.
                this._value = value;
            }
            // The tag is written only after parsing succeeds, so a throwing conversion leaves no
            // half-built node.
            this._typeCode = typeCode;
        }

        public DataValue(string name) : base(name)
        {
            // SetNull clears the value and tags it DBNull, so a node made only from a name is null
            // from the start.
            SetNull();
        }

        public DataValue(string name, bool value) : base(name)
        {
            // Each typed constructor calls its matching From setter, so the tag always names the
            // CLR type of the boxed argument, and the unboxing casts in the getters stay valid.
            FromBoolean(value);
        }

        public DataValue(string name, char value) : base(name)
        {
            FromChar(value);
        }

        public DataValue(string name, sbyte value) : base(name)
        {
            FromSByte(value);
        }

        public DataValue(string name, byte value) : base(name)
        {
            FromByte(value);
        }

        public DataValue(string name, short value) : base(name)
        {
            FromInt16(value);
        }

        public DataValue(string name, ushort value) : base(name)
        {
            FromUInt16(value);
        }

        public DataValue(string name, int value) : base(name)
        {
            FromInt32(value);
        }

        public DataValue(string name, uint value) : base(name)
        {
            FromUInt32(value);
        }

        public DataValue(string name, long value) : base(name)
        {
            FromInt64(value);
        }

        public DataValue(string name, ulong value) : base(name)
        {
            FromUInt64(value);
        }

        public DataValue(string name, float value) : base(name)
        {
            FromSingle(value);
        }

        public DataValue(string name, double value) : base(name)
        {
            FromDouble(value);
        }

        public DataValue(string name, decimal value) : base(name)
        {
            FromDecimal(value);
        }

        public DataValue(string name, DateTime value) : base(name)
        {
            FromDateTime(value);
        }

        public DataValue(string name, string value) : base(name)
        {
            // A null string is tagged String rather than DBNull. IsNull is then false, and
            // ToString(default) returns null through its fast path.
            FromString(value);
        }

        #region IDataNode

        // IDataNode properties

        public bool IsNull { get { return _typeCode == TypeCode.DBNull; } }

        /// <summary>
        /// A value node always reports itself empty, whatever it holds.
        /// </summary>
        public bool IsEmpty { get { return true; } }

        public bool IsArray { get { return false; } }

        public bool IsClass { get { return false; } }

        public bool IsValue { get { return true; } }

        public int ChildNodesCount { get { return 0; } }

        /// <summary>
        /// Lookups by name or index return null instead of throwing, while Attributes, ChildNodes
        /// and GetNodeByPath below throw. Callers should check IsValue before using those members.
        /// </summary>
        public IDataNode this[string name] { get { return null; } }

        public IDataNode this[int index] { get { return null; } }

        /// <summary>
        /// The node is its own value object because it implements IDataNodeValue itself.
        /// </summary>
        public IDataNodeValue Value { get { return this; } }

        // IDataNode functions

        public IDataNodeAttributes Attributes { get { throw new InvalidOperationException(); } }

        public IDataNodeCollection ChildNodes { get { throw new InvalidOperationException(); } }

        public IDataNode GetNodeByPath(string path) { throw new InvalidOperationException(); }

        #endregion

        #region IDataNodeValue

        public object Data
        {
            get
            {
                // The boxed object is returned exactly as stored. For an Object-tagged number read
                // from text, that is still the raw string.
                return _value;
            }
            // Assigning Data always retags the value as Object, so the fast path in the typed
            // getters no longer applies to it.
            set
            {
                this._value = value;
                this._typeCode = TypeCode.Object;
            }
        }

        public void SetNull()
        {
            // Value and tag are cleared together so that IsNull and Data agree.
            this._value = null;
            this._typeCode = TypeCode.DBNull;
        }

        /// <summary>
        /// A matching stored type is unboxed directly. Any other type goes through Convert with
        /// invariant formatting, for example "3.5" gives 3.5 as a Double. A failed conversion
        /// returns defaultValue.
        /// </summary>
        public Boolean ToBoolean(Boolean defaultValue)
        {
            try
            {
                // The cast unboxes, which only works because every Boolean tag is written
                // alongside a boxed bool. Otherwise Convert maps numbers by zero or non-zero and
                // parses "True" or "false" without regard to case, so a stored Int32 0 gives
                // false.
                if (_typeCode == TypeCode.Boolean) return (Boolean)_value;
                // A null value converts to false or zero rather than to defaultValue, because
                // Convert maps null to the type's default without throwing.
                return Convert.ToBoolean(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromBoolean(Boolean value)
        {
            this._value = value;
            this._typeCode = TypeCode.Boolean;
        }

        public Char ToChar(Char defaultValue)
        {
            try
            {
                // Convert refuses Boolean, floating-point and Decimal sources for Char by
                // throwing, which yields defaultValue. A string converts only when it is exactly
                // one character long.
                if (_typeCode == TypeCode.Char) return (Char)_value;
                return Convert.ToChar(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromChar(Char value)
        {
            this._value = value;
            this._typeCode = TypeCode.Char;
        }

        public SByte ToSByte(SByte defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.SByte) return (SByte)_value;
                // Out-of-range values make Convert throw OverflowException, which yields
                // defaultValue; for example 300 read as SByte returns the fallback.
                return Convert.ToSByte(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromSByte(SByte value)
        {
            this._value = value;
            this._typeCode = TypeCode.SByte;
        }

        public Byte ToByte(Byte defaultValue)
        {
            try
            {
                // A stored "-1" or a stored Int32 256 overflows Byte, so the fallback is returned.
                if (_typeCode == TypeCode.Byte) return (Byte)_value;
                return Convert.ToByte(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromByte(Byte value)
        {
            this._value = value;
            this._typeCode = TypeCode.Byte;
        }   
   
        public Int16 ToInt16(Int16 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Int16) return (Int16)_value;
                return Convert.ToInt16(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromInt16(Int16 value)
        {
            this._value = value;
            this._typeCode = TypeCode.Int16;
        }

        public UInt16 ToUInt16(UInt16 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.UInt16) return (UInt16)_value;
                return Convert.ToUInt16(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromUInt16(UInt16 value)
        {
            this._value = value;
            this._typeCode = TypeCode.UInt16;
        }   
   
        public Int32 ToInt32(Int32 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Int32) return (Int32)_value;
                // From a stored Double, Convert rounds half to even, so 2.5 gives 2 and 3.5 gives
                // 4. From the string "2.5" integer parsing fails, so defaultValue is returned
                // instead.
                return Convert.ToInt32(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromInt32(Int32 value)
        {
            this._value = value;
            this._typeCode = TypeCode.Int32;
        }

        public UInt32 ToUInt32(UInt32 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.UInt32) return (UInt32)_value;
                return Convert.ToUInt32(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromUInt32(UInt32 value)
        {
            this._value = value;
            this._typeCode = TypeCode.UInt32;
        }   
   
        public Int64 ToInt64(Int64 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Int64) return (Int64)_value;
                // An Object-tagged "12" parses invariantly to 12. A leading "+" or surrounding
                // spaces are also accepted by the default integer style.
                return Convert.ToInt64(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromInt64(Int64 value)
        {
            this._value = value;
            this._typeCode = TypeCode.Int64;
        }

        public UInt64 ToUInt64(UInt64 defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.UInt64) return (UInt64)_value;
                return Convert.ToUInt64(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromUInt64(UInt64 value)
        {
            this._value = value;
            this._typeCode = TypeCode.UInt64;
        }   
   
        public Single ToSingle(Single defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Single) return (Single)_value;
                // Narrowing a stored Double does not throw: 1e40 becomes positive infinity rather
                // than the fallback.
                return Convert.ToSingle(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromSingle(Single value)
        {
            this._value = value;
            this._typeCode = TypeCode.Single;
        }

        public Double ToDouble(Double defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Double) return (Double)_value;
                // String parsing allows thousands separators, and the invariant separator is ',',
                // so "1,5" reads as 15 rather than failing.
                return Convert.ToDouble(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromDouble(Double value)
        {
            this._value = value;
            this._typeCode = TypeCode.Double;
        }   
   
        public Decimal ToDecimal(Decimal defaultValue)
        {
            try
            {
                if (_typeCode == TypeCode.Decimal) return (Decimal)_value;
                // A stored Double such as 1e30 converts exactly enough, but NaN or a value beyond
                // the Decimal range throws and returns defaultValue.
                return Convert.ToDecimal(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromDecimal(Decimal value)
        {
            this._value = value;
            this._typeCode = TypeCode.Decimal;
        }

        public DateTime ToDateTime(DateTime defaultValue)
        {
            try
            {
                // Only a value stored with the DateTime tag is returned unchanged; every other
                // date goes through string or type conversion.
                if (_typeCode == TypeCode.DateTime) return (DateTime)_value;
                // Dates are parsed with NumberFormatInfo, which is not a DateTimeFormatInfo, so
                // Convert then falls back to the current culture's date format.
                return Convert.ToDateTime(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromDateTime(DateTime value)
        {
            this._value = value;
            this._typeCode = TypeCode.DateTime;
        }   
   
        public String ToString(String defaultValue)
        {
            try
            {
                // A DBNull-tagged node reaches Convert with null, so it yields an empty string,
                // while a String-tagged null takes the fast path and returns null.
                if (_typeCode == TypeCode.String) return (String)_value;
                // A null value gives an empty string from Convert rather than defaultValue.
                return Convert.ToString(this._value, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception) { return defaultValue; }
        }

        public void FromString(String value)
        {
            this._value = value;
            this._typeCode = TypeCode.String;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// The tag describes the boxed type for every code except Object, which may hold a raw
        /// string from text or anything assigned through Data.
        /// </summary>
        TypeCode _typeCode;
        object _value;

        #endregion

        #region IConvertible

        /// <summary>
        /// The new modifier hides any base member; IConvertible dispatch still reaches these
        /// implementations.
        /// </summary>
        public new TypeCode GetTypeCode()
        {
            // The tag is reported as stored, so Object-tagged text looks like Object to
            // IConvertible consumers even when it is numeric.
            return this._typeCode;
        }

        // Boolean
        public new Boolean ToBoolean(IFormatProvider provider) { return Convert.ToBoolean(this._value, provider); }

        // Char
        public new Char ToChar(IFormatProvider provider) { return Convert.ToChar(this._value, provider); }

        // SByte
        public new SByte ToSByte(IFormatProvider provider) { return Convert.ToSByte(this._value, provider); }

        // Byte
        public new Byte ToByte(IFormatProvider provider) { return Convert.ToByte(this._value, provider); }
   
        // Int16
        public new Int16 ToInt16(IFormatProvider provider) { return Convert.ToInt16(this._value, provider); }

        // UInt16
        public new UInt16 ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(this._value, provider); }

        // Int32
        public new Int32 ToInt32(IFormatProvider provider) { return Convert.ToInt32(this._value, provider); }

        // UInt32
        public new UInt32 ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(this._value, provider); }
   
        // Int64
        public new Int64 ToInt64(IFormatProvider provider) { return Convert.ToInt64(this._value, provider); }

        // UInt64
        public new UInt64 ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(this._value, provider); }
   
        // Single
        public new Single ToSingle(IFormatProvider provider) { return Convert.ToSingle(this._value, provider); }

        // Double
        public new Double ToDouble(IFormatProvider provider) { return Convert.ToDouble(this._value, provider); }
   
        // Decimal
        public new Decimal ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(this._value, provider); }

        // DateTime
        public new DateTime ToDateTime(IFormatProvider provider) { return Convert.ToDateTime(this._value, provider); }
   
        // String
        public new String ToString(IFormatProvider provider) { return Convert.ToString(this._value, provider); }

        // Object
        public new Object ToType(Type conversionType, IFormatProvider provider)
        {
            // Unlike the fallback getters, nothing is caught here. A null value asked for a value
            // type throws InvalidCastException, and bad text throws FormatException.
            return Convert.ChangeType(this._value, conversionType, provider);
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// A value node has no children; enumerating it throws.
        /// </summary>
        public new IEnumerator<IDataNode> GetEnumerator()
        {
            throw new InvalidOperationException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator throws as well, so foreach through a plain IEnumerable
            // reference fails the same way.
            throw new InvalidOperationException();
        }

        #endregion

        #region System.Object override functions

        /// <summary>
        /// Null values print as an empty string.
        /// </summary>
        public override string ToString()
        {
            // Values format with invariant rules, so 1.5 prints "1.5" in any culture. A
            // String-tagged null still returns null through the fast path.
            return ToString(String.Empty);
        }
    
        #endregion
    }
}
