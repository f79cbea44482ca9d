/*
 * Event arguments that carry one item of any type, fixed at construction.
 */
using System;

namespace GameUtils.Collections
{
    public class ItemEventArgs<T>
        : EventArgs
    {
        public T Item { get; private set; }

        public ItemEventArgs(T item) { Item = item; }
    }
}
