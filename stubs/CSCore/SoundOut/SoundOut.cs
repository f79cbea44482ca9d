// Stand-in for CSCore's sound outputs. There is no sound card to drive, so an output plays by
// reading its source on a background thread at the pace of the source's bytes per second: the
// position moves in real time and Stopped comes when the source ends or on Stop.
using System;
using System.Threading;

namespace CSCore.SoundOut
{
    public enum PlaybackState
    {
        Stopped,
        Playing,
        Paused
    }

    public interface ISoundOut : IDisposable
    {
        event EventHandler Stopped;

        float Volume { get; set; }

        PlaybackState PlaybackState { get; }

        void Initialize(IWaveSource source);

        void Play();

        void Pause();

        void Resume();

        void Stop();
    }

    public abstract class SoundOutBase : ISoundOut
    {
        private readonly object locker = new object();
        private IWaveSource source;
        private PlaybackState state;
        private Thread thread;

        public event EventHandler Stopped;

        /// <summary>
        /// Volume is only stored in this stub and never applied to the samples, unlike CSCore,
        /// where setting it changes the output level.
        /// </summary>
        public float Volume { get; set; }

        /// <summary>
        /// How much of the source, in milliseconds, is read at once.
        /// </summary>
        public int Latency { get; set; }

        public PlaybackState PlaybackState
        {
            get { return state; }
        }

        protected SoundOutBase(int latency)
        {
            Volume = 1.0f;
            Latency = latency;
        }

        public void Initialize(IWaveSource source)
        {
            this.source = source;
        }

        public void Play()
        {
            lock (locker)
            {
                if (state == PlaybackState.Paused)
                {
                    Resume();
                }
                else if (state == PlaybackState.Stopped)
                {
                    state = PlaybackState.Playing;
                    thread = new Thread(Run) { IsBackground = true };
                    thread.Start();
                }
            }
        }

        public void Pause()
        {
            lock (locker)
            {
                if (state == PlaybackState.Playing)
                    state = PlaybackState.Paused;
            }
        }

        public void Resume()
        {
            lock (locker)
            {
                if (state == PlaybackState.Paused)
                {
                    state = PlaybackState.Playing;
                    Monitor.PulseAll(locker);
                }
            }
        }

        public void Stop()
        {
            Thread playing;
            lock (locker)
            {
                if (state == PlaybackState.Stopped)
                    return;

                state = PlaybackState.Stopped;
                Monitor.PulseAll(locker);
                playing = thread;
            }

            if (playing != Thread.CurrentThread)
                playing.Join();
            OnStopped();
        }

        private void Run()
        {
            int bytesPerSecond = source.WaveFormat.AverageBytesPerSecond;
            int blockAlign = source.WaveFormat.BlockAlign;
            var buffer = new byte[Math.Max(bytesPerSecond * Latency / 1000 / blockAlign, 1) * blockAlign];
            while (true)
            {
                int read;
                lock (locker)
                {
                    while (state == PlaybackState.Paused)
                        Monitor.Wait(locker);
                    if (state == PlaybackState.Stopped)
                        return;

                    read = source.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                    {
                        state = PlaybackState.Stopped;
                        break;
                    }
                }

                Thread.Sleep((int)(read * 1000L / bytesPerSecond));
            }

            OnStopped();
        }

        private void OnStopped()
        {
            var handler = Stopped;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public sealed class WasapiOut : SoundOutBase
    {
        /// <summary>
        /// eventSync and shareMode are ignored in this stub, whereas CSCore's WasapiOut uses them
        /// to set up the audio client.
        /// </summary>
        public WasapiOut(bool eventSync, CoreAudioAPI.AudioClientShareMode shareMode, int latency)
            : base(latency)
        {
        }

        /// <summary>
        /// WASAPI exists only on Windows.
        /// </summary>
        public static bool IsSupportedOnCurrentPlatform
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }

    public sealed class DirectSoundOut : SoundOutBase
    {
        public DirectSoundOut()
            : base(100)
        {
        }
    }
}
