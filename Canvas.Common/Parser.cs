namespace Canvas.Common
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Reads values of settings, XML attributes and table columns, with a fallback where a value
    /// does not parse.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// The value as an int (enums and booleans, also "true"/"false", by their numbers); 0 if it
        /// does not parse.
        /// </summary>
        public static int GetInt(this object value)
        {
            if (value is Enum || value is bool)
            {
                return Convert.ToInt32(value);
            }

            int result;
            bool flag;
            return int.TryParse(GetStr(value), out result) ? result : (bool.TryParse(GetStr(value), out flag) && flag ? 1 : 0);
        }

        /// <summary>
        /// The value as a long; 0 if it does not parse.
        /// </summary>
        public static long GetInt64(object value)
        {
            long result;
            return long.TryParse(GetStr(value), out result) ? result : 0;
        }

        /// <summary>
        /// The value as a bool ("true"/"false" in any case, or a number, non-zero being true);
        /// defaultValue if it is neither.
        /// </summary>
        public static bool GetBool(object value, bool defaultValue)
        {
            string text = GetStr(value).Trim();
            bool result;
            if (bool.TryParse(text, out result))
            {
                return result;
            }

            long number;
            return long.TryParse(text, out number) ? number != 0 : defaultValue;
        }

        /// <summary>
        /// The value as text; empty for null or DBNull.
        /// </summary>
        public static string GetStr(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// A condition's or operation's value as text; empty for null.
        /// </summary>
        public static string GetValue(object value)
        {
            return GetStr(value);
        }

        /// <summary>
        /// The text as a date in the given format; null if it does not match.
        /// </summary>
        public static DateTime? GetDateTime(string value, string format)
        {
            DateTime result;
            if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// The date as text in the given format.
        /// </summary>
        public static string GetDateTimeInString(DateTime value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
