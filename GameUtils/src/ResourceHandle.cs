namespace GameUtils
{
    using System;
    using System.Collections.Generic;
    using GameUtils.Graphics;

    /// <summary>
    /// Removes a resource from the <see cref="GameEngine"/> when disposed; later calls do nothing.
    /// </summary>
    internal sealed class ResourceHandle : IDisposable
    {
        private LinkedListNode<IFactoryDependentResource> node;
        private object locker;

        internal ResourceHandle(LinkedListNode<IFactoryDependentResource> node, object locker)
        {
            this.node = node;
            this.locker = locker;
        }

        public void Dispose()
        {
            if (this.node != null)
            {
                // The engine moves the node between its lists of pending and created resources,
                // so it is removed from whichever list holds it now.
                lock (this.locker)
                {
                    if (this.node.List != null)
                    {
                        this.node.List.Remove(this.node);
                    }
                }

                this.node = null;
                this.locker = null;
            }
        }
    }
}
