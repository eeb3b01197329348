using System;

namespace PrineFen.Foundation.Serialization
{
	/// <summary>
	/// Interface that defines the collection of attributes inside data node.
	/// </summary>
	public interface IDataNodeAttributes
	{
		/// <summary>
		/// Determines whether the specified attribute is present.
		/// </summary>
		bool Contains(string name);

		/// <summary>
		/// Gets boolean value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		bool GetBoolean(string name, bool defaultValue = false);

		/// <summary>
		/// Sets boolean value for the specified attribute.
		/// </summary>
		void SetBoolean(string name, bool value);

		/// <summary>
		/// Gets array value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		bool[] GetBooleanArray(string name, bool defaultValue = false);

		/// <summary>
		/// Sets array value for the specified attribute.
		/// </summary>
		void SetBooleanArray(string name, bool[] values);

		/// <summary>
		/// Gets char value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		char GetChar(string name, char defaultValue = '\0');

		/// <summary>
		/// Sets char value for the specified attribute.
		/// </summary>
		void SetChar(string name, char value);

		/// <summary>
		/// Gets array value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		char[] GetCharArray(string name, char defaultValue = '\0');

		/// <summary>
		/// Sets array value for the specified attribute.
		/// </summary>
		void SetCharArray(string name, char[] values);

		/// <summary>
		/// Gets byte value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		byte GetByte(string name, byte defaultValue = 0);

		/// <summary>
		/// Sets byte value for the specified attribute.
		/// </summary>
		void SetByte(string name, byte value);

		/// <summary>
		/// Gets array value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		byte[] GetByteArray(string name, byte defaultValue = 0);

		/// <summary>
		/// Sets array value for the specified attribute.
		/// </summary>
		void SetByteArray(string name, byte[] values);

		/// <summary>
		/// Gets signed byte value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		sbyte GetSByte(string name, sbyte defaultValue = 0);

		/// <summary>
		/// Sets signed byte value for the specified attribute.
		/// </summary>
		void SetSByte(string name, sbyte value);

		/// <summary>
		/// Gets signed array value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		sbyte[] GetSByteArray(string name, sbyte defaultValue = 0);

		/// <summary>
		/// Sets signed byte array value for the specified attribute.
		/// </summary>
		void SetSByteArray(string name, sbyte[] values);

		/// <summary>
		/// Gets 16-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		short GetInt16(string name, short defaultValue = 0);

		/// <summary>
		/// Sets 16-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt16(string name, short value);

		/// <summary>
		/// Gets array of 16-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		short[] GetInt16Array(string name, short defaultValue = 0);

		/// <summary>
		/// Sets array of 16-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt16Array(string name, short[] values);

		/// <summary>
		/// Gets 16-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		ushort GetUInt16(string name, ushort defaultValue = 0);

		/// <summary>
		/// Sets 16-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt16(string name, ushort value);

		/// <summary>
		/// Gets array of 16-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		ushort[] GetUInt16Array(string name, ushort defaultValue = 0);

		/// <summary>
		/// Sets array of 16-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt16Array(string name, ushort[] values);

		/// <summary>
		/// Gets 32-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		int GetInt32(string name, int defaultValue = 0);

		/// <summary>
		/// Sets 32-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt32(string name, int value);

		/// <summary>
		/// Gets array of 32-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		int[] GetInt32Array(string name, int defaultValue = 0);

		/// <summary>
		/// Sets array of 32-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt32Array(string name, int[] values);

		/// <summary>
		/// Gets 32-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		uint GetUInt32(string name, uint defaultValue = 0);

		/// <summary>
		/// Sets 32-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt32(string name, uint value);

		/// <summary>
		/// Gets array of 32-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		uint[] GetUInt32Array(string name, uint defaultValue = 0);

		/// <summary>
		/// Sets array of 32-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt32Array(string name, uint[] values);

		/// <summary>
		/// Gets 64-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		long GetInt64(string name, long defaultValue = 0);

		/// <summary>
		/// Sets 64-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt64(string name, long value);

		/// <summary>
		/// Gets array of 64-bit signed integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		long[] GetInt64Array(string name, long defaultValue = 0);

		/// <summary>
		/// Sets array of 64-bit signed integer value for the specified attribute.
		/// </summary>
		void SetInt64Array(string name, long[] values);

		/// <summary>
		/// Gets 64-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		ulong GetUInt64(string name, ulong defaultValue = 0);

		/// <summary>
		/// Sets 64-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt64(string name, ulong value);

		/// <summary>
		/// Gets array of 64-bit unsigned integer value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		ulong[] GetUInt64Array(string name, ulong defaultValue = 0);

		/// <summary>
		/// Sets array of 64-bit unsigned integer value for the specified attribute.
		/// </summary>
		void SetUInt64Array(string name, ulong[] values);

		/// <summary>
		/// Gets single floating-point value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		float GetSingle(string name, float defaultValue = 0);

		/// <summary>
		/// Sets single floating-point value for the specified attribute.
		/// </summary>
		void SetSingle(string name, float value);

		/// <summary>
		/// Gets array of single floating-point values of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		float[] GetSingleArray(string name, float defaultValue = 0);

		/// <summary>
		/// Sets array of single floating-point value for the specified attribute.
		/// </summary>
		void SetSingleArray(string name, float[] values);

		/// <summary>
		/// Gets double floating-point value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		double GetDouble(string name, double defaultValue = 0);

		/// <summary>
		/// Sets double floating-point value for the specified attribute.
		/// </summary>
		void SetDouble(string name, double value);

		/// <summary>
		/// Gets array of double floating-point values of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		double[] GetDoubleArray(string name, double defaultValue = 0);

		/// <summary>
		/// Sets array of double floating-point value for the specified attribute.
		/// </summary>
		void SetDoubleArray(string name, double[] values);

		/// <summary>
		/// Gets decimal floating-point value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		decimal GetDecimal(string name, decimal defaultValue = 0);

		/// <summary>
		/// Sets decimal floating-point value for the specified attribute.
		/// </summary>
		void SetDecimal(string name, decimal value);

		/// <summary>
		/// Gets array of decimal floating-point values of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		decimal[] GetDecimalArray(string name, decimal defaultValue = 0);

		/// <summary>
		/// Sets array of decimal floating-point value for the specified attribute.
		/// </summary>
		void SetDecimalArray(string name, decimal[] values);

		/// <summary>
		/// Gets DateTime value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		DateTime GetDateTime(string name, DateTime defaultValue = default(DateTime));

		/// <summary>
		/// Sets DateTime value for the specified attribute.
		/// </summary>
		void SetDateTime(string name, DateTime value);

		/// <summary>
		/// Gets array of DateTime value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		DateTime[] GetDateTimeArray(string name, DateTime defaultValue = default(DateTime));

		/// <summary>
		/// Sets array of DateTime value for the specified attribute.
		/// </summary>
		void SetDateTimeArray(string name, DateTime[] values);

		/// <summary>
		/// Gets string value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		string GetString(string name, string defaultValue = null);

		/// <summary>
		/// Sets string value for the specified attribute.
		/// </summary>
		void SetString(string name, string value);

		/// <summary>
		/// Gets array of string values of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		string[] GetStringArray(string name, string defaultValue = null);

		/// <summary>
		/// Sets array of string value for the specified attribute.
		/// </summary>
		void SetStringArray(string name, string[] values);

		/// <summary>
		/// Gets enum value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		object GetEnum(string name, Type enumType, object defaultValue = null);

		/// <summary>
		/// Gets array of enum value of the specified attribute or defaultValue is attribute not present.
		/// </summary>
		object[] GetEnumArray(string name, Type enumType, object defaultValue = null);
	}
}
