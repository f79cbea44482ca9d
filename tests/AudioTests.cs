/*
 * Checks the CSCore audio engine end to end on one second of tone. One test plays a 16-bit WAV
 * file through a registered engine, and the other plays a float WAV stream through an engine that
 * is not registered. Playback runs in real time, so the tests sleep for 300 ms and then compare
 * the reported positions and states loosely, not against exact values.
 */
using System;
using System.IO;
using System.Threading;
using GameUtils.Audio;
using GameUtils.Audio.CsCore;
using NAudio.Wave;
using PlaybackState = GameUtils.Audio.PlaybackState;
using Xunit;

namespace GameUtils.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// One second of a 440 Hz tone, mono at 8 kHz.
        /// </summary>
        private static void WriteTone(Stream stream, WaveFormat format)
        {
            var writer = new WaveFileWriter(stream, format);
            // 8000 samples at 8000 Hz make exactly one second, which both length assertions
            // expect; halving the sine keeps the amplitude within ±0.5.
            for (int i = 0; i < 8000; i++)
                writer.WriteSample((float)System.Math.Sin(i * 2 * System.Math.PI * 440 / 8000) / 2);
            writer.Flush();
        }

        [Fact]
        public void RegisteredEngineHandlePlaysPausesResumesAndRestarts()
        {
            string path = Path.GetTempFileName();
            using (var file = File.Create(path))
                WriteTone(file, new WaveFormat(8000, 16, 1));

            var engine = new CSCoreEngine();
            using (GameEngine.RegisterComponent(engine))
            using (AudioHandle handle = engine.CreateHandle(path))
            {
                // Only one audio engine may be registered at a time, so registering a second one
                // throws while the first registration is held.
                Assert.Throws<ArgumentException>(() => GameEngine.RegisterComponent(new CSCoreEngine()));
                Assert.Equal(1.0, handle.Length.TotalSeconds, 3);

                var stopped = new ManualResetEventSlim();
                handle.PlaybackStopped += (sender, e) => stopped.Set();
                handle.Play();
                Thread.Sleep(300);
                Assert.Equal(PlaybackState.Playing, handle.State);
                Assert.True(handle.Position > TimeSpan.Zero);

                handle.Pause();
                TimeSpan paused = handle.Position;
                Thread.Sleep(300);
                Assert.Equal(PlaybackState.Paused, handle.State);
                // The position must not move while paused; the playback thread waits on its lock
                // and reads nothing until it is resumed.
                Assert.Equal(paused, handle.Position);

                handle.Play();
                Thread.Sleep(300);
                Assert.True(handle.Position > paused);

                // Playing again while playing starts from the beginning.
                handle.Play();
                Assert.True(handle.Position < paused);

                // Reset clears any Stopped raised before this point, so only the end of the
                // restarted one-second tone can end the 3-second wait.
                stopped.Reset();
                Assert.True(stopped.Wait(3000));
                Assert.Equal(PlaybackState.Stopped, handle.State);
            }

            File.Delete(path);
        }

        [Fact]
        public void FloatStreamIsConvertedAndPlays()
        {
            var stream = new MemoryStream();
            WriteTone(stream, WaveFormat.CreateIeeeFloatWaveFormat(8000, 1));
            stream.Position = 0;

            using (AudioHandle handle = new CSCoreEngine().CreateHandle(stream))
            {
                Assert.Equal(1.0, handle.Length.TotalSeconds, 3);
                handle.Play();
                Thread.Sleep(300);
                // After 300 ms the position should be near 0.3 s; the wide range allows for the
                // playback thread starting late while still proving the converted float stream
                // advances.
                Assert.InRange(handle.Position.TotalSeconds, 0.05, 0.9);
            }
        }
    }
}
