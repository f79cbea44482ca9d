using System;
using System.Collections.Generic;

namespace GameUtils.Input
{
	/// <summary>
	/// Identifies a listener registered to an input provider.
	/// </summary>
	/// <typeparam name="T">The type of state the listener receives.</typeparam>
	public sealed class ListenerHandle<T> : IDisposable
        {
		/// <summary>
		/// The provider's own list; removing a node here detaches the listener from that provider
		/// directly.
		/// </summary>
		private readonly LinkedList<IInputListener<T>> list;
		private LinkedListNode<IInputListener<T>> node;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ListenerHandle{T}"/> class.
		/// </summary>
		/// <param name="list">The list in which the listener is stored.</param>
		/// <param name="node">The node inside the list that contains the listener.</param>
		public ListenerHandle(LinkedList<IInputListener<T>> list, LinkedListNode<IInputListener<T>> node)
		{
			this.list = list;
			this.node = node;
		}

		// ==================== IDisposable members ====================
		/// <summary>
		/// Releases acquired resources and removes this listener from the provider.
		/// </summary>
		public void Dispose()
		{
			// Removal runs only on the first call, because node is cleared after it; it is locked
			// against the capture thread, which enumerates the list under the same lock.
			if (node == null)
				return;
			lock (list)
				list.Remove(node);
			node = null;
		}
	}
}
