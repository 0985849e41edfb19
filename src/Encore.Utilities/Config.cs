/*
 * Reads integer settings from the caller's appSettings, returning the given default when a key is
 * absent or its text is not an integer.
 */
using System.Configuration;
using System.Globalization;

namespace Encore.Utilities
{
    /// <summary>
    /// Application settings (appSettings) of the caller's configuration.
    /// </summary>
    public static class Config
    {
        public static int GetInt(string key, int defaultValue)
        {
            int value;
            // Parsing is culture-invariant with integer style only, so "42" gives 42, but "1,000"
            // or a missing key gives defaultValue.
            return int.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
