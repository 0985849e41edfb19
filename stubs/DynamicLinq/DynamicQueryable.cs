// Stands in for the classic System.Linq.Dynamic package (not served here): only the string Where/OrderBy
// the data-access files call, handed on to System.Linq.Dynamic.Core.
using System.Linq;
using System.Linq.Dynamic.Core;

namespace System.Linq.Dynamic
{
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
    }
}
