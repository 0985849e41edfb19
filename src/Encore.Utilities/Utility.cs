using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Reflection;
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

        /// <summary>
        /// Guid.Empty for null, DBNull or text that is not a guid.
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

            if (value is byte[] && ((byte[])value).Length == 16)
            {
                return new Guid((byte[])value);
            }

            Guid parsed;
            return Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out parsed) ? parsed : Guid.Empty;
        }

        /// <summary>
        /// The enum value's [Description] text, else its name.
        /// </summary>
        public static string ConvertEnumToString(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? value.ToString() : description.Description;
        }

        /// <summary>
        /// A one-column table of the ids, for a table-valued parameter.
        /// </summary>
        public static DataTable GetTableFromIDS(this IList<int> ids, string tableName, string columnName)
        {
            return GetTable(ids, tableName, columnName);
        }

        /// <summary>
        /// A one-column table of the strings, for a table-valued parameter.
        /// </summary>
        public static DataTable GetTableFromStringsIDS(IList<string> ids, string tableName, string columnName)
        {
            return GetTable(ids, tableName, columnName);
        }

        private static DataTable GetTable<T>(IList<T> ids, string tableName, string columnName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add(columnName, typeof(T));
            foreach (T id in ids)
            {
                table.Rows.Add(id);
            }

            return table;
        }

        /// <summary>
        /// False (and 0) for null, DBNull or a value that is not an integer.
        /// </summary>
        public static bool TryGetSafeInt(this object value, out int result)
        {
            result = 0;
            if (IsNull(value))
            {
                return false;
            }

            return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>
        /// The display text of an enum value: its Description attribute, else its name.
        /// </summary>
        public static string ConvertEnumToString<TEnum>(TEnum value)
        {
            return ConvertEnumToString((Enum)(object)value);
        }

        /// <summary>
        /// 0 for null, DBNull or text that is not a number.
        /// </summary>
        public static double GetSafeDouble(this object value)
        {
            if (IsNull(value))
            {
                return 0;
            }

            if (value is string)
            {
                double parsed;
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }

            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 0 for null, DBNull or text that is not a number.
        /// </summary>
        public static decimal GetSafeDecimal(this object value)
        {
            if (IsNull(value))
            {
                return 0;
            }

            if (value is string)
            {
                decimal parsed;
                return decimal.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }

            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static float? GetSafeNullableFloat(this object value)
        {
            return IsNull(value) ? (float?)null : (float)GetSafeDouble(value);
        }

        /// <summary>
        /// null for null or DBNull.
        /// </summary>
        public static DateTime? GetSafeNullableDateTime(this object value)
        {
            return IsNull(value) ? (DateTime?)null : GetSafeDateTime(value);
        }

        /// <summary>
        /// Whether SQL Server's datetime can hold the value (1753-01-01 to 9999-12-31).
        /// </summary>
        public static bool IsSqlDateTime(this DateTime value)
        {
            return value >= SqlDateTime.MinValue.Value && value <= SqlDateTime.MaxValue.Value;
        }

        /// <summary>
        /// null for null or DBNull.
        /// </summary>
        public static int? GetSafeNullableInt(this object value)
        {
            return IsNull(value) ? (int?)null : GetSafeInt(value);
        }

        public static bool? GetSafeNullableBoolean(this object value)
        {
            return IsNull(value) ? (bool?)null : GetSafeBoolean(value);
        }

        /// <summary>
        /// Writes the ids (numbers or guids) as an XML document for an Xml parameter, one element named
        /// elementName per id: &lt;Root&gt;&lt;EDIEntityJobID&gt;1&lt;/EDIEntityJobID&gt;...&lt;/Root&gt;.
        /// </summary>
        public static void GetXMLString<T>(string elementName, List<T> ids, ref string xml)
        {
            StringBuilder builder = new StringBuilder("<Root>");
            foreach (T id in ids)
            {
                builder.Append('<').Append(elementName).Append('>').Append(Convert.ToString(id, CultureInfo.InvariantCulture)).Append("</").Append(elementName).Append('>');
            }

            xml = builder.Append("</Root>").ToString();
        }

        public static byte? GetSafeNullableByte(this object value)
        {
            return IsNull(value) ? (byte?)null : (byte)GetSafeInt64(value);
        }

        public static uint GetSafeUint(this object value)
        {
            return (uint)GetSafeInt64(value);
        }

        /// <summary>
        /// Whether the value is set and SQL Server's datetime can hold it.
        /// </summary>
        public static bool IsSqlDateTime(DateTime? value)
        {
            return value.HasValue && IsSqlDateTime(value.Value);
        }

        /// <summary>
        /// Whether the text is a date that SQL Server's datetime can hold.
        /// </summary>
        public static bool IsSqlDateTime(string value)
        {
            DateTime parsed;
            return DateTime.TryParse(value, out parsed) && IsSqlDateTime(parsed);
        }

        /// <summary>
        /// The value as a date, or null when it is null, DBNull or not a date.
        /// </summary>
        public static DateTime? TryGetDateTime(this object value)
        {
            if (IsNull(value))
            {
                return null;
            }

            if (value is DateTime)
            {
                return (DateTime)value;
            }

            DateTime parsed;
            return DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? parsed : (DateTime?)null;
        }

        /// <summary>
        /// The value (an enum, a number or a name) as T: an enum member of T, or the value converted to T.
        /// </summary>
        public static T EnumTypeTo<T>(object value)
        {
            Type type = typeof(T);
            if (type.IsEnum)
            {
                string name = value as string;
                return (T)(name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, value));
            }

            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value as T, or the fallback when it is null, DBNull, not convertible or (for an enum) not a member.
        /// </summary>
        public static T EnumTypeTo<T>(object value, T fallback)
        {
            if (IsNull(value))
            {
                return fallback;
            }

            try
            {
                T result = EnumTypeTo<T>(value);
                return !typeof(T).IsEnum || Enum.IsDefined(typeof(T), result) ? result : fallback;
            }
            catch (System.Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return fallback;
            }
        }

        public static float GetSafeSingle(this object value)
        {
            return (float)GetSafeDouble(value);
        }

        /// <summary>
        /// The name template with %FirstName% and %LastName% replaced by the given first and last name
        /// (or field expressions).
        /// </summary>
        public static string GetFullName(string firstName, string lastName, string nameTemplate)
        {
            return nameTemplate.Replace("%FirstName%", firstName).Replace("%LastName%", lastName);
        }
    }
}
