using System;

namespace GameUtils.Input
{
	/// <summary>
	/// Specifies an object which provides input to attached listeners.
	/// </summary>
	/// <typeparam name="TState">The kind of input state this object provides.</typeparam>
	public interface IInputProvider<TState> : IEngineComponent, IDisposable
        {
		/// <summary>
		/// Defines a method to register new listeners which will receive this input object's input.
		/// </summary>
		/// <param name="listener">The listener to register.</param>
		/// <returns>A handle object to detach the listener later.</returns>
		ListenerHandle<TState> RegisterListener(IInputListener<TState> listener);
	}
}
