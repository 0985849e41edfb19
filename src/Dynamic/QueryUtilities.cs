using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Encore.DataContainers;

namespace Dynamic
{
    /// <summary>
    /// Rewrites grid sort and filter expressions from grid field names to the member paths of a query.
    /// </summary>
    public static class QueryUtilities
    {
        /// <summary>
        /// "City DESC, OfficeName" becomes "ContactInformationTbl.City DESC, OfficeName". A field not in the
        /// map throws ArgumentException.
        /// </summary>
        public static string SetOrderByFields(string sortExpression, SortedDictionary<string, Field> fields)
        {
            if (string.IsNullOrEmpty(sortExpression))
            {
                return sortExpression;
            }

            List<string> parts = new List<string>();
            foreach (string part in sortExpression.Split(','))
            {
                string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                Field field;
                if (!fields.TryGetValue(words[0], out field))
                {
                    throw new ArgumentException("Unknown sort field: " + words[0]);
                }

                if (field.SortPath != null)
                {
                    // The sort list holds its own directions (ASC); a descending sort turns them round.
                    bool descending = words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    parts.Add(descending ? Regex.Replace(field.SortPath, @"\bASC\b", "DESC", RegexOptions.IgnoreCase) : field.SortPath);
                    continue;
                }

                words[0] = field.Path;
                parts.Add(string.Join(" ", words));
            }

            return string.Join(", ", parts.ToArray());
        }

        /// <summary>
        /// Replaces each field name of the map in the filter (outside string literals and member accesses)
        /// with its path.
        /// </summary>
        public static string SetFilterFields(string filterExpression, SortedDictionary<string, Field> fields)
        {
            if (string.IsNullOrEmpty(filterExpression))
            {
                return filterExpression;
            }

            StringBuilder result = new StringBuilder();
            foreach (Match token in Regex.Matches(filterExpression, @"""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*'|[A-Za-z_][\w.]*|[^A-Za-z_""']+"))
            {
                Field field;
                bool member = token.Index > 0 && filterExpression[token.Index - 1] == '.';
                if (!member && fields.TryGetValue(token.Value, out field))
                {
                    result.Append(field.Path);
                }
                else
                {
                    result.Append(token.Value);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Turns the rows of a Dynamic LINQ projection into search results: each visible column's value is
        /// read by the last segment of its path (e.g. "OfficeTbl.OfficeName" as OfficeName) and set on the
        /// result property that fieldMappings names for the column.
        /// </summary>
        public static List<PatientSearchResults> SetPatientSearchResults(IQueryable rows, SortedDictionary<string, string> fieldMappings, IList<string> visibleColumns)
        {
            List<PatientSearchResults> results = new List<PatientSearchResults>();
            foreach (object row in rows)
            {
                PatientSearchResults result = new PatientSearchResults();
                foreach (string column in visibleColumns)
                {
                    string gridName;
                    if (!fieldMappings.TryGetValue(column, out gridName))
                    {
                        continue;
                    }

                    PropertyInfo source = row.GetType().GetProperty(column.Substring(column.LastIndexOf('.') + 1));
                    PropertyInfo target = typeof(PatientSearchResults).GetProperty(gridName);
                    if (source == null || target == null || !target.CanWrite)
                    {
                        continue;
                    }

                    object value = source.GetValue(row, null);
                    if (value == null)
                    {
                        continue;
                    }

                    Type targetType = Nullable.GetUnderlyingType(target.PropertyType) ?? target.PropertyType;
                    if (targetType == typeof(string))
                    {
                        value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    else if (targetType == typeof(Guid) && !(value is Guid))
                    {
                        value = new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                    else if (!targetType.IsInstanceOfType(value))
                    {
                        value = Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                    }

                    target.SetValue(result, value, null);
                }

                results.Add(result);
            }

            return results;
        }
    }
}
