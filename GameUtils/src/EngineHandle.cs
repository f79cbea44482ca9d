/*
 * Lets the holder of a registered component unregister it: disposing removes the component's node
 * from the shared list under the shared lock, raises Disposed, then drops its references so
 * repeated calls do nothing.
 */
namespace GameUtils
{
	using System;
	using System.Collections.Generic;

	public class EngineHandle : IDisposable
	{
		private LinkedList<IEngineComponent> list;
		private LinkedListNode<IEngineComponent> node;

		private Object locker;

		private Boolean disposed;

		internal event EventHandler Disposed;

		internal IEngineComponent Component
		{
			get { return this.node.Value; }
		}

		internal EngineHandle(LinkedList<IEngineComponent> list, LinkedListNode<IEngineComponent> node, Object locker)
		{
			this.list = list;
			this.node = node;

			this.locker = locker;
		}

		public void Dispose()
		{
			if (!this.disposed)
			{
				lock (this.locker)
				{
					this.list.Remove(this.node);
				}

				// Raised after the lock is released, so handlers run without holding it.
				if (this.Disposed != null)
					this.Disposed(this, EventArgs.Empty);

				this.list = null;
				this.node = null;

				this.locker = null;

				this.disposed = true;
			}
		}
	}
}
