using System;
using System.Windows.Forms;

namespace GameUtils.Input
{
	/// <summary>
	/// Provides a reactive input device that can be used as input source to get physical input from input devices
	/// like keyboards or mice.
	/// </summary>
	/// <typeparam name="TState">The kind of input state this input device tracks.</typeparam>
	public abstract class InputDevice<TState> : IInputProvider<TState>
        {
		/// <summary>
		/// Guards Dispose against running cleanup twice; the finalizer bypasses this flag and calls
		/// Dispose(false) directly.
		/// </summary>
		private bool disposed;

		/// <inheritdoc/>
		public abstract ListenerHandle<TState> RegisterListener(IInputListener<TState> listener);
		/// <inheritdoc/>
		public object Tag { get; set; }

		/// <summary>
		/// Initializes the input device to read from the specified <see cref="System.Windows.Forms.Control"/>.
		/// </summary>
		/// <param name="surface">The control whose input should be forwarded.</param>
		public abstract void Initialize(Control surface);
		/// <summary>
		/// Starts tracking the device's state. This method causes the device to check for input and forward
		/// its input to registered listeners.
		/// </summary>
		/// <remarks>
		/// This method does not dispose listeners.
		/// </remarks>
		public abstract void BeginCapture();
		/// <summary>
		/// Stops tracking the device's state. This method causes the device to stop gathering input messages.
		/// </summary>
		public abstract void EndCapture();
		/// <summary>
		/// Every component counts as compatible; no check is made against the argument.
		/// </summary>
		bool IEngineComponent.IsCompatibleTo(IEngineComponent component) { return true; }

		#region IDisposable
		/// <inheritdoc/>
		public void Dispose()
		{
			if (disposed)
				return;

			// Subclass cleanup runs first; if it throws, finalization stays registered and the
			// object is not marked disposed.
			Dispose(true);
			GC.SuppressFinalize(this);
			disposed = true;
		}
		/// <summary>
		/// Allows inheriting classes to clean up resources managed by this object instance.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true"/> if managed resources should be released, <see langword="false"/> otherwise.
		/// An inheriting class should consider the value of this parameter whether or not to dispose resources created
		/// in the inheriting class' constructor.
		/// </param>
		protected virtual void Dispose(bool disposing) { }

		/// <summary>
		/// Finalizes the object whe the garbage collector tries to pick it up.
		/// </summary>
		~InputDevice()
		{
			// Called on the finalizer thread; overrides should release only unmanaged resources in
			// this path.
			Dispose(false);
		}
		#endregion
	}
}
