using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
    /// <summary>
    /// A first-in first-out queue handed out in batches. A batch taken with keep stays queued
    /// until RemoveLastBatch confirms it.
    /// </summary>
    public class BatchProcessor<T>
    {
        private List<T> queue = new List<T>();
        private int lastBatchCount;

        public int TotalCount
        {
            get { return queue.Count; }
        }

        public void Add(T[] items)
        {
            queue.AddRange(items);
        }

        /// <summary>
        /// The oldest count items (fewer when the queue is shorter); without keep they leave the
        /// queue at once.
        /// </summary>
        public T[] GetNextBatch(int count, bool keep)
        {
            count = Math.Min(count, queue.Count);
            T[] batch = queue.GetRange(0, count).ToArray();
            if (keep)
            {
                lastBatchCount = count;
            }
            else
            {
                queue.RemoveRange(0, count);
                lastBatchCount = 0;
            }
            return batch;
        }

        /// <summary>
        /// Drops the batch last taken with keep.
        /// </summary>
        public void RemoveLastBatch()
        {
            queue.RemoveRange(0, Math.Min(lastBatchCount, queue.Count));
            lastBatchCount = 0;
        }

        public void RemoveAll()
        {
            queue.Clear();
            lastBatchCount = 0;
        }

        public void Dispose()
        {
            RemoveAll();
        }
    }
}
