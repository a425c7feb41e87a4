/*
 * Pairs items from two sequences in order and yields the selector's result for each pair. It stops
 * at the end of the shorter sequence, matching Enumerable.Zip.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public static class ObrotroEnumerable
    {
        /// <summary>
        /// Merges two sequences by using the specified predicate function.
        /// </summary>
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(
            this IEnumerable<TFirst> first,
            IEnumerable<TSecond> second, // names same as in Linq Enumerable
            Func<TFirst, TSecond, TResult> resultSelector)
        {
            // Because this is an iterator method, these checks run only when enumeration starts,
            // not at the call.
            if (first == null) throw new ArgumentNullException("first");
            if (second == null) throw new ArgumentNullException("second");
            if (resultSelector == null) throw new ArgumentNullException("resultSelector");
            using (var firstEnumerator = first.GetEnumerator())
            using (var secondEnumerator = second.GetEnumerator())
            {
                // Once first ends, second is no longer advanced; e.g. three items against five
                // yield three results.
                while (firstEnumerator.MoveNext() && secondEnumerator.MoveNext())
                {
                    yield return resultSelector(firstEnumerator.Current, secondEnumerator.Current);
                }
            }
        }
    }
}
