namespace GameUtils
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represent a handle that can be used to remove a listener from the <see cref="GameEngine"/>. This class 
    /// cannot be inherited.
    /// </summary>
    public sealed class MessageListenerHandle : IDisposable
    {
        private LinkedList<IMessageListener> list;
        private LinkedListNode<IMessageListener> node;
        private object locker;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageListenerHandle"/> class.
        /// </summary>
        internal MessageListenerHandle(LinkedList<IMessageListener> list, LinkedListNode<IMessageListener> node, object locker)
        {
            this.list = list;
            this.node = node;
            this.locker = locker;
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                // Uses the lock shared with the list's owner, so removal does not interleave with
                // other code holding that lock.
                lock (this.locker)
                {
                    this.list.Remove(this.node);
                }

                // Dropping the references means the handle no longer keeps the list alive. The
                // disposed flag makes later calls do nothing.
                this.node = null;
                this.list = null;
                this.locker = null;

                this.disposed = true;
            }
        }

        private bool disposed = false;
    }
}
