using System;

namespace GameUtils.Input
{
	/// <summary>
	/// Filters input from one input device to create a more convenient input source.
	/// </summary>
	/// <typeparam name="TStateIn">The input state accepted by this filter.</typeparam>
	/// <typeparam name="TStateOut">The input state forwarded by this filter.</typeparam>
	public abstract class InputFilter<TStateIn, TStateOut> :
		IInputListener<TStateIn>,
		IInputProvider<TStateOut>
        {
		/// <summary>
		/// Set only after Dispose(true) has returned, so a second Dispose call is ignored and the
		/// finalizer path never checks or sets it.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Feeds the state from the input source.
		/// </summary>
		/// <param name="state">The state that was read.</param>
		protected abstract void OnInputReceived(TStateIn state);
		/// <summary>
		/// Registeres a listener to receive the output of this filter.
		/// </summary>
		/// <param name="listener">The listener to register.</param>
		/// <returns>An object to deregister the listener from the filter.</returns>
		public abstract ListenerHandle<TStateOut> RegisterListener(IInputListener<TStateOut> listener);
		/// <inheritdoc/>
		public object Tag { get; set; }
		/// <summary>
		/// Always reports compatibility, whatever component is passed in.
		/// </summary>
		bool IEngineComponent.IsCompatibleTo(IEngineComponent component) { return true; }

		/// <summary>
		/// Gets or sets a value that determines if the filter is currently active.
		/// </summary>
		public virtual bool Active { get; set; }
		/// <summary>
		/// Explicit implementation routes the listener callback to the protected abstract method,
		/// so outside callers can feed the filter only through the interface.
		/// </summary>
		void IInputListener<TStateIn>.OnInputReceived(TStateIn state)
		{
			OnInputReceived(state);
		}

		#region IDisposable
		/// <inheritdoc/>
		public void Dispose()
		{
			if (disposed)
				return;

			// Runs the subclass cleanup before SuppressFinalize, so if Dispose(true) throws the
			// finalizer still runs Dispose(false) later.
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
		/// by the inheriting class' constructor.
		/// </param>
		protected virtual void Dispose(bool disposing) { }

		/// <summary>
		/// Finalizes the object whe the garbage collector tries to pick it up.
		/// </summary>
		~InputFilter()
		{
			// Runs on the finalizer thread, so subclasses must not touch other managed objects
			// when disposing is false.
			Dispose(false);
		}
		#endregion
	}
}
