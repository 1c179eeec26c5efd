using System;
using System.Collections.Generic;
using System.Linq;

namespace NorneRel.Utilities
{
    /// <summary>
    /// Ranks a sequence by a key, highest first, building each result from an item and its rank.
    /// </summary>
    public static class RankExtensions
    {
        /// <summary>
        /// Equal keys share a rank and the next key takes the next rank: 90,90,80 give 1,1,2.
        /// </summary>
        public static IEnumerable<R> DenseRankByDescending<T, K, R>(this IEnumerable<T> source, Func<T, K> key, Func<T, int, R> make)
        {
            int rank = 0;
            bool first = true;
            K last = default(K);
            foreach (T item in source.OrderByDescending(key))
            {
                K current = key(item);
                if (first || !EqualityComparer<K>.Default.Equals(current, last))
                {
                    rank++;
                }
                first = false;
                last = current;
                yield return make(item, rank);
            }
        }

        /// <summary>
        /// Equal keys share a rank and the next key skips the shared places: 90,90,80 give 1,1,3.
        /// </summary>
        public static IEnumerable<R> RankByDescending<T, K, R>(this IEnumerable<T> source, Func<T, K> key, Func<T, int, R> make)
        {
            int rank = 0;
            int position = 0;
            bool first = true;
            K last = default(K);
            foreach (T item in source.OrderByDescending(key))
            {
                position++;
                K current = key(item);
                if (first || !EqualityComparer<K>.Default.Equals(current, last))
                {
                    rank = position;
                }
                first = false;
                last = current;
                yield return make(item, rank);
            }
        }
    }
}
