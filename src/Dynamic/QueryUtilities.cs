using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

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
    }
}
