/*
 * Keeps user settings in Unity PlayerPrefs, always stored as strings. Numbers are written as
 * invariant-culture text and parsed back the same way, so stored values do not depend on the
 * device culture. Every typed GetValue goes through the string overload. A missing key and text
 * that does not parse both return false, leaving the out value at zero or false.
 */
using System.Globalization;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// User settings kept in PlayerPrefs; every value is stored as invariant text, and a value that
    /// does not parse as the asked type reads as missing.
    /// </summary>
    internal class UnityUserSettings : UnityServiceManager, IUserSettings
    {
        public override string Name { get { return "UserSettings"; } }

        public void SetValue(string valueName, string value)
        {
            PlayerPrefs.SetString(valueName, value);
        }

        public void SetValue(string valueName, float value)
        {
            // The "R" round-trip format writes enough digits that parsing the text back gives the
            // same float.
            PlayerPrefs.SetString(valueName, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void SetValue(string valueName, int value)
        {
            PlayerPrefs.SetString(valueName, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetValue(string valueName, long value)
        {
            PlayerPrefs.SetString(valueName, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetValue(string valueName, bool value)
        {
            // bool.ToString gives "True" or "False", which bool.TryParse reads back regardless of
            // case.
            PlayerPrefs.SetString(valueName, value.ToString());
        }

        public bool GetValue(string valueName, out string value)
        {
            // HasKey is checked first so a missing key gives null rather than GetString's
            // empty-string default; a stored empty string still returns true.
            value = PlayerPrefs.HasKey(valueName) ? PlayerPrefs.GetString(valueName) : null;
            return value != null;
        }

        public bool GetValue(string valueName, out float value)
        {
            string text;
            value = 0;
            // Example: a key holding "abc" returns false with value 0, just like a missing key; so
            // does "1.5" read through the int overload.
            return GetValue(valueName, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public bool GetValue(string valueName, out int value)
        {
            string text;
            value = 0;
            return GetValue(valueName, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool GetValue(string valueName, out long value)
        {
            string text;
            value = 0;
            return GetValue(valueName, out text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool GetValue(string valueName, out bool value)
        {
            string text;
            value = false;
            return GetValue(valueName, out text) && bool.TryParse(text, out value);
        }

        public bool HasValue(string valueName)
        {
            return PlayerPrefs.HasKey(valueName);
        }

        public void RemoveValue(string valueName)
        {
            PlayerPrefs.DeleteKey(valueName);
        }

        public void Flush()
        {
            // Writes pending changes to disk now; otherwise Unity saves PlayerPrefs on its own,
            // such as when the application quits.
            PlayerPrefs.Save();
        }

        public void Clear()
        {
            // DeleteAll removes every PlayerPrefs key, including keys not written through this
            // class.
            PlayerPrefs.DeleteAll();
        }
    }
}
