using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameUtils.Collections
{
    /// <summary>
    /// A thread-safe list whose additions and removals wait until <see cref="ApplyChanges"/>, so
    /// readers see the same items between two calls of it.
    /// </summary>
    public sealed class BufferedLinkedList<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();
        /// <summary>
        /// Pending changes in the order they were made; the flag is true for an addition.
        /// </summary>
        private readonly Queue<KeyValuePair<T, bool>> changes = new Queue<KeyValuePair<T, bool>>();
        private readonly object locker = new object();

        public event EventHandler<ItemEventArgs<T>> ItemAdded;
        public event EventHandler<ItemEventArgs<T>> ItemRemoved;

        public void Add(T item)
        {
            lock (locker)
                changes.Enqueue(new KeyValuePair<T, bool>(item, true));
        }

        public void Remove(T item)
        {
            lock (locker)
                changes.Enqueue(new KeyValuePair<T, bool>(item, false));
        }

        public void ApplyChanges()
        {
            lock (locker)
            {
                while (changes.Count > 0)
                {
                    var change = changes.Dequeue();
                    if (change.Value)
                    {
                        items.AddLast(change.Key);
                        if (ItemAdded != null)
                            ItemAdded(this, new ItemEventArgs<T>(change.Key));
                    }
                    else if (items.Remove(change.Key) && ItemRemoved != null)
                    {
                        ItemRemoved(this, new ItemEventArgs<T>(change.Key));
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates a copy, so <see cref="ApplyChanges"/> may run on another thread meanwhile.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (locker)
                return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
