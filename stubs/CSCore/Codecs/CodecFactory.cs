// Stand-in for CSCore's codec factory: opens WAV files and streams through NAudio.Core.
using System.IO;
using NAudio.Wave;

namespace CSCore.Codecs
{
    public sealed class CodecFactory
    {
        private static readonly CodecFactory instance = new CodecFactory();

        public static CodecFactory Instance
        {
            get { return instance; }
        }

        public IWaveSource GetCodec(string file)
        {
            return new WaveStreamSource(new WaveFileReader(file));
        }

        /// <summary>
        /// Reads the format from the stream itself; the key, a name hint, is not needed for WAV.
        /// </summary>
        public IWaveSource GetCodec(object key, Stream stream)
        {
            return new WaveStreamSource(new WaveFileReader(stream));
        }
    }
}
