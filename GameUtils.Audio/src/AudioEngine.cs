/*
 * Defines the base for audio back ends: a subclass turns a stream or file into an AudioHandle, and
 * disposal follows the standard pattern where Dispose runs the virtual cleanup once and the
 * finalizer runs it with false.
 */
using System;
using System.IO;

namespace GameUtils.Audio
{
    public abstract class AudioEngine : IEngineComponent
    {
        //--------------------------------------------------------------------------------
        //
        // Properties
        //
        //--------------------------------------------------------------------------------

        public object Tag
        {
            get; set;
        }

        //--------------------------------------------------------------------------------
        //
        // Methods
        //
        //--------------------------------------------------------------------------------

        public abstract AudioHandle CreateHandle(Stream stream);

        public abstract AudioHandle CreateHandle(string file);

        /// <summary>
        /// Reports incompatibility with any other AudioEngine, this one included, and compatibility
        /// with every other component type.
        /// </summary>
        bool IEngineComponent.IsCompatibleTo(IEngineComponent component)
        {
            return !(component is AudioEngine);
        }

        //--------------------------------------------------------------------------------
        //
        // IDisposable
        //
        //--------------------------------------------------------------------------------

        private bool disposed;

        public void Dispose()
        {
            // The flag makes repeat calls no-ops; it is set only after cleanup returns, so a
            // throwing override leaves it false.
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

        ~AudioEngine()
        {
            this.Dispose(false);
        }
    }
}
