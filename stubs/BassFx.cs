// Part of the small Bass.Net replacement written for this project (see Bass.cs): the tempo
// stream of BASS_FX, which plays a decoding source at a rate set by BASS_ATTRIB_TEMPO_FREQ.

namespace Un4seen.Bass.AddOn.Fx
{
    public static class BassFx
    {
        public static int BASS_FX_TempoCreate(int channel, BASSFlag flags)
        {
            var src = Bass.Get(channel);
            return src == null ? 0 : Bass.Add(new Channel { Src = src, Freq = src.Freq, Chans = src.Chans, TempoFreq = src.Freq });
        }

        public static int BASS_FX_TempoGetSource(int channel)
        {
            return Bass.Get(channel)?.Src?.Handle ?? 0;
        }
    }
}
