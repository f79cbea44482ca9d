// Stand-in for CSCore's wave and sample sources, with only what GameUtils.Audio calls. The samples
// come from NAudio.Core, which decodes and converts them.
using System;
using NAudio.Wave;

namespace CSCore
{
    /// <summary>
    /// Wave bytes in the source's format; Position and Length count bytes.
    /// </summary>
    public interface IWaveSource : IWaveProvider, IDisposable
    {
        long Position { get; set; }

        long Length { get; }
    }

    /// <summary>
    /// Samples as floats; Position and Length count samples.
    /// </summary>
    public interface ISampleSource : ISampleProvider, IDisposable
    {
        long Position { get; set; }

        long Length { get; }
    }

    public static class Extensions
    {
        public static TimeSpan GetLength(this IWaveSource source)
        {
            return BytesToTime(source, source.Length);
        }

        public static TimeSpan GetPosition(this IWaveSource source)
        {
            return BytesToTime(source, source.Position);
        }

        public static void SetPosition(this IWaveSource source, TimeSpan position)
        {
            long bytes = (long)(position.TotalSeconds * source.WaveFormat.AverageBytesPerSecond);
            source.Position = bytes - bytes % source.WaveFormat.BlockAlign;
        }

        public static ISampleSource ToSampleSource(this IWaveSource source)
        {
            return new SampleSource(source);
        }

        /// <summary>
        /// Converts the samples to wave bytes of the given width; only 16 bits are offered.
        /// </summary>
        public static IWaveSource ToWaveSource(this ISampleSource source, int bits)
        {
            // CSCore also converts to 8, 24 and 32 bits here; this stub accepts only 16 and throws
            // for any other width.
            if (bits != 16)
                throw new NotSupportedException("Only 16-bit output is offered.");

            return new WaveSource16(source);
        }

        private static TimeSpan BytesToTime(IWaveSource source, long bytes)
        {
            return TimeSpan.FromSeconds((double)bytes / source.WaveFormat.AverageBytesPerSecond);
        }
    }

    /// <summary>
    /// A decoded stream, such as NAudio's WaveFileReader, as an <see cref="IWaveSource"/>.
    /// </summary>
    internal sealed class WaveStreamSource : IWaveSource
    {
        private readonly WaveStream stream;

        public WaveStreamSource(WaveStream stream)
        {
            this.stream = stream;
        }

        public WaveFormat WaveFormat
        {
            get { return stream.WaveFormat; }
        }

        public long Position
        {
            get { return stream.Position; }
            set { stream.Position = value; }
        }

        public long Length
        {
            get { return stream.Length; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    internal sealed class SampleSource : ISampleSource
    {
        private readonly IWaveSource source;
        private readonly ISampleProvider samples;
        private readonly int bytesPerSample;

        public SampleSource(IWaveSource source)
        {
            this.source = source;
            samples = source.ToSampleProvider();
            bytesPerSample = source.WaveFormat.BitsPerSample / 8;
        }

        public WaveFormat WaveFormat
        {
            get { return samples.WaveFormat; }
        }

        public long Position
        {
            get { return source.Position / bytesPerSample; }
            set { source.Position = value * bytesPerSample; }
        }

        public long Length
        {
            get { return source.Length / bytesPerSample; }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            return samples.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    internal sealed class WaveSource16 : IWaveSource
    {
        private readonly ISampleSource samples;
        private readonly IWaveProvider wave;

        public WaveSource16(ISampleSource samples)
        {
            this.samples = samples;
            wave = samples.ToWaveProvider16();
        }

        public WaveFormat WaveFormat
        {
            get { return wave.WaveFormat; }
        }

        public long Position
        {
            get { return samples.Position * 2; }
            set { samples.Position = value / 2; }
        }

        public long Length
        {
            get { return samples.Length * 2; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return wave.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            samples.Dispose();
        }
    }
}
