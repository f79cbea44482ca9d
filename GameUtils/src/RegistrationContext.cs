namespace GameUtils
{
    using System;
    using System.Linq;
    using GameUtils;
    using GameUtils.Graphics;

    /// <summary>
    /// Represents the base of a <see cref="GameEngine"/>-provided context, from which user-controlled components can 
    /// be managed.
    /// </summary>
    /// <typeparam name="TState">The type of the state of this <see cref="RegistrationContext{TState}"/>.</typeparam>
    public abstract class RegistrationContext<TState> where TState : IBufferedState<TState>
    {
        private TState currentState;

        /// <summary>
        /// Protected, so only derived contexts can observe state swaps.
        /// </summary>
        protected event EventHandler CurrentStateChanged;

        /// <summary>
        /// Gets or sets the current state of this <see cref="RegistrationContext{TState}"/>.
        /// </summary>
        /// <value>
        /// The <typeparamref name="TState"/>.
        /// </value>
        public TState CurrentState 
        {
            get
            {
                return this.currentState;
            }

            set
            {
                // The field is stored before the event is raised, so handlers read the new state.
                // Every assignment raises the event, even when the same state is assigned again.
                this.currentState = value;

                if (this.CurrentStateChanged != null)
                {
                    this.CurrentStateChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When overriden in a derived class, creates a buffer of this <see cref="RegistrationContext{TState}"/>.
        /// </summary>
        /// <returns>A user-defined class derived from the <see cref="RegistrationContext{TState}"/>.</returns>
        protected internal abstract TState CreateBuffer();

        /// <summary>
        /// When overriden in a derived class, gets the <see cref="IStateRenderer{TState}"/> associated with    
        /// the <see cref="RegistrationContext{TState}"/>.
        /// </summary>
        /// <value>
        /// The <see cref="IStateRenderer{TState}"/> associated with this <see cref="RegistrationContext{TState}"/>.
        /// </value>
        protected internal abstract IStateRenderer<TState> Renderer { get; }
    }
}
