using System;
using System.Globalization;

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
            if (value is byte[])
            {
                return new Guid((byte[])value);
            }
            Guid parsed;
            return Guid.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out parsed) ? parsed : Guid.Empty;
        }

        public static byte? GetSafeNullableByte(this object value)
        {
            return IsNull(value) ? (byte?)null : (byte)GetSafeInt64(value);
        }

        public static DateTime? GetSafeNullableDateTime(this object value)
        {
            return IsNull(value) ? (DateTime?)null : GetSafeDateTime(value);
        }

        /// <summary>
        /// Whether the value (a DateTime or text) is a date within SQL Server's datetime range, 1753-01-01 to 9999-12-31.
        /// </summary>
        public static bool IsSqlDateTime(this object value)
        {
            if (IsNull(value))
            {
                return false;
            }
            DateTime date;
            if (value is DateTime)
            {
                date = (DateTime)value;
            }
            else if (!DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                && !DateTime.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), out date))
            {
                return false;
            }
            return date >= (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue && date <= (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue;
        }

        /// <summary>
        /// The display text of an enum value: its Description attribute, else its name.
        /// </summary>
        public static string ConvertEnumToString(Enum value)
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            System.ComponentModel.DescriptionAttribute description = field == null ? null
                : (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// A one-column table of the ids, for a table-valued parameter.
        /// </summary>
        public static System.Data.DataTable GetTableFromIDS(System.Collections.Generic.IList<int> ids, string tableName, string columnName)
        {
            System.Data.DataTable table = new System.Data.DataTable(tableName);
            table.Columns.Add(columnName, typeof(int));
            if (ids != null)
            {
                foreach (int id in ids)
                {
                    table.Rows.Add(id);
                }
            }
            return table;
        }
    }
}
