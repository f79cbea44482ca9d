/*
 * Defines the playback surface a back end returns for one loaded sound: length, seekable position,
 * volume, state, transport actions and a stopped notification. Subclasses supply the abstract
 * members and raise PlaybackStopped through OnPlaybackStopped; disposal mirrors AudioEngine,
 * calling the virtual cleanup at most once from Dispose and with false from the finalizer.
 */
using System;

namespace GameUtils.Audio
{
    public abstract class AudioHandle : IDisposable
    {
        //--------------------------------------------------------------------------------
        //
        // Events
        //
        //--------------------------------------------------------------------------------

        /// <summary>
        /// Raised when playback stops. Handlers may be added and removed from any thread.
        /// </summary>
        public event EventHandler PlaybackStopped;

        protected virtual void OnPlaybackStopped(EventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot leave a null to invoke.
            var handler = PlaybackStopped;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        //--------------------------------------------------------------------------------
        //
        // Properties
        //
        //--------------------------------------------------------------------------------

        public abstract TimeSpan Length
        {
            get;
        }

        public abstract TimeSpan Position
        {
            get; set;
        }

        public abstract float Volume
        {
            get; set;
        }

        public abstract PlaybackState State
        {
            get;
        }

        //--------------------------------------------------------------------------------
        //
        // Actions
        //
        //--------------------------------------------------------------------------------

        public abstract void Play();

        public abstract void Pause();

        public abstract void Stop();

        //--------------------------------------------------------------------------------
        //
        // IDisposable
        //
        //--------------------------------------------------------------------------------

        private bool disposed;

        public void Dispose()
        {
            // Repeat Dispose calls do nothing, and suppressing finalization keeps the finalizer
            // from running cleanup a second time.
            if (!disposed)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                disposed = true;
            }
        }

        /// <summary>
        /// Overrides release their resources here; disposing is true when called from Dispose and
        /// false when called from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        ~AudioHandle()
        {
            this.Dispose(false);
        }
    }
}
