// Stands in for the classic System.Linq.Dynamic package (not served here): only the string Where/OrderBy/Select
// and the untyped Count/Skip/Take the data-access files call, handed on to System.Linq.Dynamic.Core.
using System.Linq;
using System.Linq.Dynamic.Core;

namespace System.Linq.Dynamic
{
    /// <summary>
    /// Each method hands its arguments straight to System.Linq.Dynamic.Core's
    /// DynamicQueryableExtensions, so the string expressions are parsed by that library's parser
    /// rather than by the classic package's own.
    /// </summary>
    public static class DynamicQueryable
    {
        public static IQueryable<T> Where<T>(this IQueryable<T> source, string predicate, params object[] values)
        {
            return DynamicQueryableExtensions.Where(source, predicate, values);
        }

        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string ordering, params object[] values)
        {
            return DynamicQueryableExtensions.OrderBy(source, ordering, values);
        }

        public static IQueryable Select(this IQueryable source, string selector, params object[] values)
        {
            return DynamicQueryableExtensions.Select(source, selector, values);
        }

        public static int Count(this IQueryable source)
        {
            return DynamicQueryableExtensions.Count(source);
        }

        public static IQueryable Skip(this IQueryable source, int count)
        {
            return DynamicQueryableExtensions.Skip(source, count);
        }

        public static IQueryable Take(this IQueryable source, int count)
        {
            return DynamicQueryableExtensions.Take(source, count);
        }
    }
}
