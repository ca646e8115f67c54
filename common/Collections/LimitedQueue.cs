using System.Collections.Generic;

namespace Enterprise.Common.Collections
{
    /// <summary>
    /// First-in first-out queue that refuses items once it holds its capacity. Not thread safe.
    /// </summary>
    public sealed class LimitedQueue<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly int _capacity;

        public LimitedQueue(int capacity)
        {
            _capacity = capacity;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Returns false, leaving the queue as it was, when it is full.
        /// </summary>
        public bool TryEnqueue(T item)
        {
            if (_items.Count >= _capacity)
            {
                return false;
            }

            _items.Enqueue(item);
            return true;
        }

        public T Dequeue()
        {
            return _items.Dequeue();
        }
    }
}
