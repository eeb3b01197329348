namespace PrineFen.Foundation
{
	/// <summary>
	/// Provides basic methods for working with user settings.
	/// </summary>
	public interface IUserSettings
	{
		/// <summary>
		/// Sets the value of the valueName/valueData pair in the user settings.
		/// </summary>
		void SetValue(string valueName, string value);

		/// <summary>
		/// Sets the value of the valueName/valueData pair in the user settings.
		/// </summary>
		void SetValue(string valueName, float value);

		/// <summary>
		/// Sets the value of the valueName/valueData pair in the user settings.
		/// </summary>
		void SetValue(string valueName, int value);

		/// <summary>
		/// Sets the value of the valueName/valueData pair in the user settings.
		/// </summary>
		void SetValue(string valueName, long value);

		/// <summary>
		/// Sets the value of the valueName/valueData pair in the user settings.
		/// </summary>
		void SetValue(string valueName, bool value);

		/// <summary>
		/// Gets the value of the specified valueName pair in the user settings.
		/// </summary>
		bool GetValue(string valueName, out string value);

		/// <summary>
		/// Gets the value of the specified valueName pair in the user settings.
		/// </summary>
		bool GetValue(string valueName, out float value);

		/// <summary>
		/// Gets the value of the specified valueName pair in the user settings.
		/// </summary>
		bool GetValue(string valueName, out int value);

		/// <summary>
		/// Gets the value of the specified valueName pair in the user settings.
		/// </summary>
		bool GetValue(string valueName, out long value);

		/// <summary>
		/// Gets the value of the specified valueName pair in the user settings.
		/// </summary>
		bool GetValue(string valueName, out bool value);

		/// <summary>
		/// Determines, whether specified value exists in the user settings.
		/// </summary>
		bool HasValue(string valueName);

		/// <summary>
		/// Removes value with specified name.
		/// </summary>
		void RemoveValue(string valueName);

		/// <summary>
		/// Writes user settings to disk.
		/// </summary>
		void Flush();

		/// <summary>
		/// Removes all entries in the user settings.
		/// </summary>
		void Clear();
	}
}
