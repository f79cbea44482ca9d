/*
 * Wraps a CSCore output device and decoded source as an AudioHandle. The constructor initializes
 * the output with the source and forwards its Stopped event as PlaybackStopped; properties read or
 * write either the source (length, position) or the output (volume, state). Play, Pause and Stop
 * run under one lock so transport changes do not interleave, and Dispose releases both objects.
 */
using CSCore;
using CSCore.SoundOut;
using System;

namespace GameUtils.Audio.CsCore
{
    internal class CSCoreHandle : AudioHandle
    {
        //--------------------------------------------------------------------------------
        //
        // Data Members
        //
        //--------------------------------------------------------------------------------

        private readonly ISoundOut soundOut;

        private readonly IWaveSource source;

        /// <summary>
        /// Guards the transport methods only; property getters and setters do not take it.
        /// </summary>
        private readonly object locker;

        //--------------------------------------------------------------------------------
        //
        // Properties
        //
        //--------------------------------------------------------------------------------

        public override TimeSpan Length
        {
            get
            {
                return this.source.GetLength();
            }
        }

        public override TimeSpan Position
        {
            get
            {
                return this.source.GetPosition();
            }
            set
            {
                // Seeking converts the TimeSpan to a source position through CSCore's extension
                // method.
                this.source.SetPosition(value);
            }
        }

        public override float Volume
        {
            get
            {
                return this.soundOut.Volume;
            }
            set
            {
                this.soundOut.Volume = value;
            }
        }

        public override PlaybackState State
        {
            get
            {
                // The cast maps by numeric value, so it relies on this library's enum members
                // having the same values as CSCore's.
                return (PlaybackState)this.soundOut.PlaybackState;
            }
        }

        //--------------------------------------------------------------------------------
        //
        // Constructors
        //
        //--------------------------------------------------------------------------------

        internal CSCoreHandle(ISoundOut soundOut, IWaveSource source)
        {
            this.soundOut = soundOut;
            this.source = source;

            this.locker = new object();

            this.soundOut.Initialize(source);
            // Each stop the output reports is re-raised to this handle's subscribers with empty
            // event args.
            this.soundOut.Stopped += (sender, e) =>
            {
                this.OnPlaybackStopped(EventArgs.Empty);
            };
        }

        //--------------------------------------------------------------------------------
        //
        // AudioHandle
        //
        //--------------------------------------------------------------------------------

        public override void Play()
        {
            lock (this.locker)
            {
                // Play also acts as restart: a stopped handle rewinds to byte 0 and starts, a
                // paused one resumes where it was, and a playing one stops, rewinds and starts
                // again.
                switch (this.soundOut.PlaybackState)
                {
                    case CSCore.SoundOut.PlaybackState.Stopped:
                        // This Position is the raw byte offset, unlike the TimeSpan-based Position
                        // property.
                        this.source.Position = 0;
                        this.soundOut.Play();
                        break;
                    case CSCore.SoundOut.PlaybackState.Paused:
                        this.soundOut.Resume();
                        break;
                    case CSCore.SoundOut.PlaybackState.Playing:
                        this.soundOut.Stop();
                        this.source.Position = 0;
                        this.soundOut.Play();
                        break;
                }
            }
        }

        public override void Pause()
        {
            lock (this.locker)
            {
                this.soundOut.Pause();
            }
        }

        public override void Stop()
        {
            lock (this.locker)
            {
                this.soundOut.Stop();
            }
        }

        //--------------------------------------------------------------------------------
        //
        // IDisposable
        //
        //--------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Both objects are released whatever the value of disposing, the output before the
            // source it reads from.
            this.soundOut.Dispose();
            this.source.Dispose();
        }
    }
}
