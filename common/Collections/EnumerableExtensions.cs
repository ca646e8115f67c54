/*
 * Extension helpers for sequences: joining the items' text with a separator (", " when none is
 * given) and running an action on each item in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace Enterprise.Common.Collections
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Joins the items' text with ", ".
        /// </summary>
        public static string JoinToString<T>(this IEnumerable<T> items)
        {
            return items.JoinToString(", ");
        }

        public static string JoinToString<T>(this IEnumerable<T> items, string separator)
        {
            // string.Join calls ToString on each item and writes a null item as empty text.
            return string.Join(separator, items);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            // The sequence is enumerated once, eagerly; an exception from the action stops the
            // loop and propagates to the caller.
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
