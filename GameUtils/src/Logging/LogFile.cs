namespace GameUtils.Logging
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Represents a <see cref="Logger"/> that sends output to a text file.
    /// </summary>
    public sealed class LogFile : Logger, IDisposable
    {
        private readonly StreamWriter writer;
        private readonly object locker;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFile"/> class.
        /// </summary>
        /// <param name="fileName">
        /// The path to the file in which the <see cref="LogFile"/> will output data.
        /// </param>
        /// <param name="append">
        /// If <c>true</c>, output is appended to the file, which is created if it does not exist.
        /// If <c>false</c> and <paramref name="fileName"/> refers to an existing file, the file is overwritten.
        /// </param>
        /// <param name="priority">
        /// The minimum priority message that the <see cref="LogFile"/> will be able to output.
        /// </param>
        /// <exception cref="IOException">
        /// There is an I/O related error on the created stream;
        /// <para/>-or-<para/>
        /// You dont have enough priviledges on the file referred by <paramref name="fileName"/>;
        /// <para/>-or-<para/>
        /// The path in <paramref name="fileName"/> refers to an available default device (e.g. LPT0);.
        /// </exception>
        public LogFile(string fileName, bool append = false, LogMessagePriority priority = LogMessagePriority.Low)
            : base(priority)
        {
            // FileMode.Append is only permitted with write-only access, which is why
            // FileAccess.Write is used for both modes.
            var fs = File.Open(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
            this.writer = new StreamWriter(fs);
            // Each line reaches the file as soon as it is written, so output is not held back in
            // the buffer.
            this.writer.AutoFlush = true;

            // Length is read before anything is written. Separator lines are added only when
            // appending to a non-empty file.
            if (append && fs.Length > 0)
            {
                // Three newlines plus WriteLine's own make four line breaks between the previous
                // content and this session.
                this.writer.WriteLine(string.Concat(Enumerable.Repeat(this.writer.NewLine, 3)));
            }

            this.locker = new object();
        }

        /// <summary>
        /// Sends the specified message through the output.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void SendToOutput(string message)
        {
            // Serialises writes from concurrent threads so lines do not interleave.
            lock (this.locker)
            {
                this.writer.WriteLine(message);
            }
        }

        /// <summary>
        /// Closes the output file and releases any resources used by the <see cref="LogFile"/>.
        /// </summary>
        public void Close()
        {
            this.writer?.Close();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first. The finalizer leaves the writer open, as
            // it and its file stream may already be finalized.
            if (!this.disposed)
            {
                if (disposing)
                    this.Close();
                this.disposed = true;
            }
        }

        ~LogFile()
        {
            this.Dispose(false);
        }
    }
}
