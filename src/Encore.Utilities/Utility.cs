using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Encore.Utilities
{
    /// <summary>
    /// Conversions of database values (null and DBNull included) to CLR values, callable as
    /// Utility.GetSafeX(value) or value.GetSafeX().
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// 0 for null, DBNull or a value that is not a number.
        /// </summary>
        public static int GetSafeInt(this object value)
        {
            return (int)GetSafeInt64(value);
        }

        public static long GetSafeInt64(this object value)
        {
            if (IsNull(value))
            {
                return 0;
            }

            if (value is string)
            {
                long parsed;
                return long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }

            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static short GetSafeShort(this object value)
        {
            return (short)GetSafeInt64(value);
        }

        /// <summary>
        /// "" for null or DBNull.
        /// </summary>
        public static string GetSafeString(this object value)
        {
            return IsNull(value) ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// DateTime.MinValue for null, DBNull or text that is not a date.
        /// </summary>
        public static DateTime GetSafeDateTime(this object value)
        {
            if (IsNull(value))
            {
                return DateTime.MinValue;
            }

            if (value is string)
            {
                DateTime parsed;
                return DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? parsed : DateTime.MinValue;
            }

            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// false for null or DBNull; a number is true when it is not 0; text is "true"/"false" or a number.
        /// </summary>
        public static bool GetSafeBoolean(this object value)
        {
            if (IsNull(value))
            {
                return false;
            }

            if (value is string)
            {
                bool parsed;
                return bool.TryParse((string)value, out parsed) ? parsed : GetSafeInt64(value) != 0;
            }

            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>
        /// Guid.Empty for null, DBNull or text that is not a GUID.
        /// </summary>
        public static Guid GetSafeGuid(this object value)
        {
            if (IsNull(value))
            {
                return Guid.Empty;
            }

            if (value is Guid)
            {
                return (Guid)value;
            }

            Guid parsed;
            return Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out parsed) ? parsed : Guid.Empty;
        }

        /// <summary>
        /// Writes the ids as an XML document, one element named elementName per id:
        /// &lt;Root&gt;&lt;EDIEntityJobID&gt;1&lt;/EDIEntityJobID&gt;...&lt;/Root&gt;.
        /// </summary>
        public static void GetXMLString(string elementName, List<int> ids, ref string xml)
        {
            StringBuilder builder = new StringBuilder("<Root>");
            foreach (int id in ids)
            {
                builder.Append('<').Append(elementName).Append('>').Append(id.ToString(CultureInfo.InvariantCulture)).Append("</").Append(elementName).Append('>');
            }

            xml = builder.Append("</Root>").ToString();
        }
    }
}
