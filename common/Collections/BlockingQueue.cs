using System.Threading;

namespace Enterprise.Common.Collections
{
    /// <summary>
    /// Thread-safe wrapper over a limited queue: a taker waits until an item comes or the queue is
    /// completed.
    /// </summary>
    public sealed class BlockingQueue<T>
    {
        private readonly LimitedQueue<T> _queue;
        private bool _isCompleted;

        public BlockingQueue(LimitedQueue<T> queue)
        {
            _queue = queue;
        }

        /// <summary>
        /// Returns false when the queue is full or completed.
        /// </summary>
        public bool TryAdd(T item)
        {
            lock (_queue)
            {
                if (_isCompleted || !_queue.TryEnqueue(item))
                {
                    return false;
                }

                Monitor.Pulse(_queue);
                return true;
            }
        }

        /// <summary>
        /// Waits for an item; returns false once the queue is completed and empty.
        /// </summary>
        public bool TryTake(out T item)
        {
            lock (_queue)
            {
                while (_queue.Count == 0)
                {
                    if (_isCompleted)
                    {
                        item = default(T);
                        return false;
                    }

                    Monitor.Wait(_queue);
                }

                item = _queue.Dequeue();
                return true;
            }
        }

        /// <summary>
        /// Refuses further items; the items already queued can still be taken.
        /// </summary>
        public void Complete()
        {
            lock (_queue)
            {
                _isCompleted = true;
                Monitor.PulseAll(_queue);
            }
        }
    }
}
