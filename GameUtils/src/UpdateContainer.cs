/*
 * Abstract holder for buffered updates: subclasses switch the current buffer index, update one
 * buffer by index with the elapsed time, and release resources by overriding Dispose(bool).
 */
using System;

namespace GameUtils
{
    public abstract class UpdateContainer : IDisposable
    {
        private bool disposed;

        public abstract void SetCurrentBufferIndex(int bufferIndex);
        public abstract void Update(int bufferIndex, TimeSpan elapsed);

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                disposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The finalizer passes false, so an override must not touch other managed objects on this
        /// path.
        /// </summary>
        ~UpdateContainer()
        {
            Dispose(false);
        }
    }
}
