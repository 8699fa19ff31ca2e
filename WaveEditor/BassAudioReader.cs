/*
 * Decodes an audio file with BASS into mono 32-bit float samples, at a chosen rate or at the
 * file's own rate. The constructor opens the file as a decoding stream and feeds it into a
 * one-channel mixer stream, and Read pulls samples from that mixer. If other code has already
 * initialized BASS, this reader uses the existing instance and leaves it running when disposed.
 * Dispose frees the mixer, then the source, then BASS if this reader initialized it.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace WaveEditor
{
    public class BassAudioReader : IDisposable
    {
        private readonly int m_SampleRate;
        private readonly bool m_DisposeBass = true;

        private readonly int? m_Mixer;
        private readonly int m_Source;

        public int SampleRate => m_Mixer != null ? m_SampleRate : 0;
        public int Channels => 1; 

        public BassAudioReader(string fileName, int? sampleRate = null)
        {
            if (!Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT | BASSInit.BASS_DEVICE_LATENCY, IntPtr.Zero))
            {
                // BASS_ERROR_ALREADY means BASS is already running; any other failure is fatal.
                if(Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
                    throw new Exception("Cannot initialize bass audio library!");

                m_DisposeBass = false;
            }

            int chan = Bass.BASS_StreamCreateFile(fileName, 0L, 0L, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE);

            if(chan == 0)
            {
                // BASS is freed only when this constructor initialized it, so a failed open leaves
                // an existing instance untouched.
                if (m_DisposeBass) Bass.BASS_Free();
                throw new Exception("Cannot open bass audio file!");
            }
            m_Source = chan;

            var info = Bass.BASS_ChannelGetInfo(chan);
            m_SampleRate = sampleRate ?? info.freq;

            // A one-channel mixer with DOWNMIX folds the source channels into mono and resamples
            // to m_SampleRate. MIXER_END ends it with its source, so Read returns 0 at the end.
            m_Mixer = BassMix.BASS_Mixer_StreamCreate(m_SampleRate, 1, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_END);
            BassMix.BASS_Mixer_StreamAddChannel(m_Mixer.Value, chan, BASSFlag.BASS_MIXER_CHAN_DOWNMIX);

        }

        public void Dispose()
        {
            Bass.BASS_StreamFree(m_Mixer.Value);
            Bass.BASS_StreamFree(m_Source);
            if (m_DisposeBass) Bass.BASS_Free();
        }

        public int Read(float[] buffer, int offset, int count)
        {
            if (m_Mixer == null) return 0;

            float[] tmpBuffer = new float[count];
            // BASS counts in bytes, so count floats are requested as count * 4 bytes and the
            // result is divided back; e.g. count 1024 asks for 4096 bytes, and if 2048 bytes come
            // back, 512 samples are copied to buffer at offset.
            int arrived = Bass.BASS_ChannelGetData(m_Mixer.Value, tmpBuffer, count * sizeof(float));
            Array.Copy(tmpBuffer, 0, buffer, offset, arrived / sizeof(float));
            return arrived / sizeof(float);
        }

    }
}
