// Stand-in for Realm .NET (the package is not served here): the collection helper that woven CopyToRealm code calls.
using System.Collections.Generic;
using System.Linq;

namespace Realms
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Copies the items of an object's unmanaged list into its managed list.
        /// </summary>
        public static void PopulateCollection<T>(this ICollection<T> source, ICollection<T> target, bool update, bool skipDefaults)
        {
            if (source == null || target == null || ReferenceEquals(source, target))
            {
                return;
            }

            foreach (T item in source.ToList())
            {
                target.Add(item);
            }
        }
    }
}
