/*
 * Keeps only the most recent items up to a fixed capacity, discarding the oldest first. One lock
 * guards every access, so producers and readers on different threads see a consistent queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flash.Module.Common.Debugging
{
    public sealed class LimitedSizeContainer<T>
    {
        private readonly int _maxSize;
        private readonly object _sync = new object();
        private readonly Queue<T> _items = new Queue<T>();

        public LimitedSizeContainer(int maxSize)
        {
            if (maxSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxSize), "Value cannot be less than 0.");
            }

            _maxSize = maxSize;
        }

        public int Count
        {
            get
            {
                lock (_sync)
                {
                    return _items.Count;
                }
            }
        }

        public void Add(T item)
        {
            lock (_sync)
            {
                _items.Enqueue(item);
                // With maxSize 3, a fourth Add enqueues and then dequeues the first item; with
                // maxSize 0 each item is dropped at once.
                if (_items.Count > _maxSize)
                {
                    _items.Dequeue();
                }
            }
        }

        public IReadOnlyList<T> GetAllItems()
        {
            lock (_sync)
            {
                return _items.ToList();
            }
        }
    }
}
