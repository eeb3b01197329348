using System;

namespace PrineFen.Foundation.Serialization
{
	/// <summary>
	/// Interface that defines the property value of the isolated data node.
	/// </summary>
	public interface IDataNodeValue: IConvertible
	{
		/// <summary>
		/// Gets or sets the value of this instance. 
		/// Empty string may be set to "".
		/// Null value may set to null or use <code>SetNull()</code> method instead.
		/// </summary>
		object Data { get; set; }

		/// <summary>
		/// Gets whether node is null.
		/// </summary>
		bool IsNull { get; }

		/// <summary>
		/// Sets value to null (uses <code>Data = null</code>).
		/// </summary>
		void SetNull();

		/// <summary>
		/// Converts existing value to a Boolean value equivalent, returning a specified default if that fails.
		/// </summary>
		bool ToBoolean(bool defaultValue = false);

		/// <summary>
		/// Sets the value to a Boolean equivalent.
		/// </summary>
		void FromBoolean(bool value);

		/// <summary>
		/// Converts existing value to a Char value equivalent, returning a specified default if that fails.
		/// </summary>
		char ToChar(char defaultValue = '\0');

		/// <summary>
		/// Sets the value to a Char equivalent.
		/// </summary>
		void FromChar(char value);

		/// <summary>
		/// Converts existing value to an SByte value equivalent, returning a specified default if that fails.
		/// </summary>
		sbyte ToSByte(sbyte defaultValue = 0);

		/// <summary>
		/// Sets the value to an SByte equivalent.
		/// </summary>
		void FromSByte(sbyte value);

		/// <summary>
		/// Converts existing value to a Byte value equivalent, returning a specified default if that fails.
		/// </summary>
		byte ToByte(byte defaultValue = 0);

		/// <summary>
		/// Sets the value to a Byte equivalent.
		/// </summary>
		void FromByte(byte value);

		/// <summary>
		/// Converts existing value to an Int16 value equivalent, returning a specified default if that fails.
		/// </summary>
		short ToInt16(short defaultValue = 0);

		/// <summary>
		/// Sets the value to an Int16 equivalent.
		/// </summary>
		void FromInt16(short value);

		/// <summary>
		/// Converts existing value to a UInt16 value equivalent, returning a specified default if that fails.
		/// </summary>
		ushort ToUInt16(ushort defaultValue = 0);

		/// <summary>
		/// Sets the value to a UInt16 equivalent.
		/// </summary>
		void FromUInt16(ushort value);

		/// <summary>
		/// Converts existing value to an Int32 value equivalent, returning a specified default if that fails.
		/// </summary>
		int ToInt32(int defaultValue = 0);

		/// <summary>
		/// Sets the value to an Int32 equivalent.
		/// </summary>
		void FromInt32(int value);

		/// <summary>
		/// Converts existing value to a UInt32 value equivalent, returning a specified default if that fails.
		/// </summary>
		uint ToUInt32(uint defaultValue = 0);

		/// <summary>
		/// Sets the value to a UInt32 equivalent.
		/// </summary>
		void FromUInt32(uint value);

		/// <summary>
		/// Converts existing value to an Int64 value equivalent, returning a specified default if that fails.
		/// </summary>
		long ToInt64(long defaultValue = 0);

		/// <summary>
		/// Sets the value to an Int64 equivalent.
		/// </summary>
		void FromInt64(long value);

		/// <summary>
		/// Converts existing value to a UInt64 value equivalent, returning a specified default if that fails.
		/// </summary>
		ulong ToUInt64(ulong defaultValue = 0);

		/// <summary>
		/// Sets the value to a UInt64 equivalent.
		/// </summary>
		void FromUInt64(ulong value);

		/// <summary>
		/// Converts existing value to a Single value equivalent, returning a specified default if that fails.
		/// </summary>
		float ToSingle(float defaultValue = 0);

		/// <summary>
		/// Sets the value to a Single equivalent.
		/// </summary>
		void FromSingle(float value);

		/// <summary>
		/// Converts existing value to a Double value equivalent, returning a specified default if that fails.
		/// </summary>
		double ToDouble(double defaultValue = 0);

		/// <summary>
		/// Sets the value to a Double equivalent.
		/// </summary>
		void FromDouble(double value);

		/// <summary>
		/// Converts existing value to a Decimal value equivalent, returning a specified default if that fails.
		/// </summary>
		decimal ToDecimal(decimal defaultValue = 0);

		/// <summary>
		/// Sets the value to a Decimal equivalent.
		/// </summary>
		void FromDecimal(decimal value);

		/// <summary>
		/// Converts existing value to a DateTime value equivalent, returning a specified default if that fails.
		/// </summary>
		DateTime ToDateTime(DateTime defaultValue = default(DateTime));

		/// <summary>
		/// Sets the value to a DateTime equivalent.
		/// </summary>
		void FromDateTime(DateTime value);

		/// <summary>
		/// Converts existing value to a String value equivalent, returning a specified default if that fails.
		/// </summary>
		string ToString(string defaultValue);

		/// <summary>
		/// Sets the value to a string equivalent.
		/// </summary>
		void FromString(string value);
	}
}
