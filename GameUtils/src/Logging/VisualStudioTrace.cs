namespace GameUtils.Logging
{
    using System.Diagnostics;

    /// <summary>
    /// Represents a <see cref="Logger"/> that sends output to the Visual Studio IDE.
    /// </summary>
    public sealed class VisualStudioTrace : Logger
    {
        /// <summary>
        /// Sends the specified message through the output.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void SendToOutput(string message)
        {
            // Trace.WriteLine goes to every registered trace listener, including the debugger
            // output when a debugger is attached.
            Trace.WriteLine(message);
        }
    }
}
