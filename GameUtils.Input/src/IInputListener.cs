namespace GameUtils.Input
{
	/// <summary>
	/// Specifies a component that receives input from a known source.
	/// </summary>
	/// <typeparam name="TState">The kind of input state this listener can receive.</typeparam>
	public interface IInputListener<TState>
	{
		/// <summary>
		/// Receives and processes provided input.
		/// </summary>
		/// <param name="state">The state received.</param>
		void OnInputReceived(TState state);
	}
}
