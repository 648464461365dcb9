/*
 * Inserts into a sorted list and keeps it in order.
 */
using System.Collections.Generic;

namespace Canvas.Extensions
{
    public static class IListExtension
    {
        public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer = null)
        {
            if (comparer == null)
                comparer = Comparer<T>.Default;

            int i = 0;

            // The scan stops at the first element not below item, so 3 put into [1,3,5] goes to
            // index 1, ahead of the existing 3.
            while (i < list.Count && comparer.Compare(list[i], item) < 0)
                i++;

            list.Insert(i, item);
        }
    }
}
