namespace GameUtils
{
    using System.Threading;

    /// <summary>
    /// Provides basic funtionality for passing messages between the <see cref="GameEngine"/> and user controlled classes.
    /// </summary>
    public abstract class EngineMessage
    {
        /// <summary>
        /// Shared by every message subclass, so ids are unique across all message types.
        /// </summary>
        private static long idCounter;

        /// <summary>
        /// Gets the unique identification number of this <see cref="EngineMessage"/>.
        /// </summary>
        /// <value>
        /// The unique identification number of this <see cref="EngineMessage"/>.
        /// </value>
        public readonly long Id;

        /// <summary>
        /// Gets a value indicating whether this message has been processed by the <see cref="GameEngine"/>.
        /// </summary>
        /// <value>
        /// <c>true</c> if this message has been processed by the <see cref="GameEngine"/>; otherwise, 
        /// <c>false</c>.
        /// </value>
        public bool Processed { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EngineMessage"/> class.
        /// </summary>
        protected EngineMessage()
        {
            // Interlocked.Increment returns the incremented value, so subtracting one makes the
            // first id zero. The atomic update keeps ids unique when messages are created on
            // several threads.
            this.Id = Interlocked.Increment(ref EngineMessage.idCounter) - 1;
        }
    }
}
