using System.Collections.Generic;
using System.Linq;

namespace Elvaren.Mobile.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// False for null as well as for an empty sequence.
        /// </summary>
        public static bool HasAny<T>(this IEnumerable<T> source) => source != null && source.Any();

        public static bool HasOne<T>(this IEnumerable<T> source) => source != null && source.Take(2).Count() == 1;

        public static bool HaveMoreThan<T>(this IEnumerable<T> source, int count) => source != null && source.Skip(count).Any();
    }
}
