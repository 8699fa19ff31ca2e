// Part of the small Bass.Net replacement written for this project (see Bass.cs): the mixer of
// BASSmix, here one decoding source downmixed and resampled through NAudio.
using NAudio.Wave.SampleProviders;

namespace Un4seen.Bass.AddOn.Mix
{
    public static class BassMix
    {
        public static int BASS_Mixer_StreamCreate(int freq, int chans, BASSFlag flags)
        {
            return Bass.Add(new Channel { Freq = freq, Chans = chans, Endless = (flags & BASSFlag.BASS_MIXER_END) == 0 });
        }

        /// <summary>
        /// Makes the channel the mixer's only source: downmixed from stereo when the mixer is mono
        /// and resampled to the mixer's rate.
        /// </summary>
        public static bool BASS_Mixer_StreamAddChannel(int handle, int channel, BASSFlag flags)
        {
            Channel m = Bass.Get(handle), c = Bass.Get(channel);
            if (m == null || c?.Data == null) return false;
            var p = c.Data;
            if (p.WaveFormat.Channels == 2 && m.Chans == 1) p = new StereoToMonoSampleProvider(p);
            if (p.WaveFormat.Channels != m.Chans) return false;
            if (p.WaveFormat.SampleRate != m.Freq) p = new WdlResamplingSampleProvider(p, m.Freq);
            m.Data = p;
            return true;
        }
    }
}
