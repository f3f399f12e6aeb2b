/*
 * Thin wrappers over Unity's PlayerPrefs. Int and string calls pass straight through, and longs
 * are stored as invariant-culture decimal text under the given key.
 */
using System.Globalization;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// PlayerPrefs with long values, which are kept as strings.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            // A missing key reads as "", which fails to parse, as does text stored by SetString or
            // a number beyond the long range; all of these give defaultValue. Example:
            // SetLong("t", -5) stores "-5", and GetLong("t") returns -5.
            return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            // Invariant culture, so the digits and sign read back identically under any device
            // locale.
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }
    }
}
