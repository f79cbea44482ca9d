/*
 * Builds CSCore-backed handles: each CreateHandle decodes its input with the codec factory, picks
 * an output device through CreateSoundOut, and hands both to a new CSCoreHandle.
 */
using System.IO;
using CSCore;
using CSCore.Codecs;
using CSCore.CoreAudioAPI;
using CSCore.SoundOut;

namespace GameUtils.Audio.CsCore
{
    public class CSCoreEngine : AudioEngine
    {
        /// <summary>
        /// Takes the source by ref because the DirectSound path may swap it for a converted one,
        /// which the caller must then pass on.
        /// </summary>
        private ISoundOut CreateSoundOut(ref IWaveSource source)
        {
            ISoundOut soundOut;

            if (WasapiOut.IsSupportedOnCurrentPlatform)
            {
                soundOut = new WasapiOut(true, AudioClientShareMode.Shared, 50);
            }
            else
            {
                var directSoundOut = new DirectSoundOut();

                directSoundOut.Latency = 100;

                soundOut = directSoundOut;

                // Sources above 16 bits, such as 24-bit or 32-bit data, are converted through a
                // sample source to 16-bit data for DirectSound.
                if (source.WaveFormat.BitsPerSample > 16)
                {
                    source = source.ToSampleSource().ToWaveSource(16);
                }
            }

            return soundOut;
        }

        //--------------------------------------------------------------------------------
        //
        // AudioEngine
        //
        //--------------------------------------------------------------------------------

        public override AudioHandle CreateHandle(Stream stream)
        {
            var source = CodecFactory.Instance.GetCodec(null, stream);
            var soundOut = CreateSoundOut(ref source);

            return new CSCoreHandle(soundOut, source);
        }

        public override AudioHandle CreateHandle(string file)
        {
            var source = CodecFactory.Instance.GetCodec(file);
            var soundOut = CreateSoundOut(ref source);

            return new CSCoreHandle(soundOut, source);
        }
    }
}
