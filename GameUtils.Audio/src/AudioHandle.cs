using System;
using System.Threading;

namespace GameUtils.Audio
{
    public abstract class AudioHandle : IDisposable
    {
        //--------------------------------------------------------------------------------
        //
        // Events
        //
        //--------------------------------------------------------------------------------

        private EventHandler playbackStopped;

        /// <summary>
        /// Both accessors use a lock-free compare-and-swap loop. When another thread replaces the
        /// delegate between the read and the swap, the loop retries with the new value, so no
        /// subscription or removal is lost.
        /// </summary>
        public event EventHandler PlaybackStopped
        {
            add
            {
                EventHandler eventHandler = playbackStopped;

                EventHandler eventHandler_;
                do
                {
                    eventHandler_ = eventHandler;
                    eventHandler = Interlocked.CompareExchange(ref playbackStopped, (EventHandler)Delegate.Combine(eventHandler_, value), eventHandler_);
                } while (eventHandler != eventHandler_);
            }
            remove
            {
                EventHandler eventHandler = playbackStopped;

                EventHandler eventHandler_;
                do
                {
                    eventHandler_ = eventHandler;
                    eventHandler = Interlocked.CompareExchange(ref playbackStopped, (EventHandler)Delegate.Remove(eventHandler_, value), eventHandler_);
                } while (eventHandler != eventHandler_);
            }
        }

        /// <summary>
        /// The field is copied to a local first, so a removal on another thread between the null
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnPlaybackStopped(EventArgs e)
        {
            var handler = playbackStopped;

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

        /// <summary>
        /// This is idempotent in the same way as AudioEngine.Dispose. Derived classes release their
        /// resources in Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                disposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~AudioHandle()
        {
            this.Dispose(false);
        }
    }
}
