namespace GameUtils.Logging
{
    using System;

    /// <summary>
    /// Drops messages below its minimum priority and sends the others, as one formatted line with
    /// their kind, to its output.
    /// </summary>
    public abstract class Logger
    {
        private readonly LogMessagePriority minimumPriority;

        protected Logger(LogMessagePriority minimumPriority = LogMessagePriority.Engine)
        {
            this.minimumPriority = minimumPriority;
        }

        /// <summary>
        /// Sends the specified message through the output.
        /// </summary>
        /// <param name="message">The message.</param>
        public abstract void SendToOutput(string message);

        public void Log(string message, LogMessageKind kind, LogMessagePriority priority)
        {
            if (priority >= this.minimumPriority)
            {
                this.SendToOutput(string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}: {2}", DateTime.Now, kind, message));
            }
        }
    }
}
