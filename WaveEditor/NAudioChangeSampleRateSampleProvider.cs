/*
 * Wraps a sample provider in a resampler whose target rate can be changed while reading. The
 * constructor sets up the resampler for the source rate and newSampleRate. Read works in frames:
 * it asks the resampler how many input frames it needs, reads them from the source into the
 * resampler's own buffer and then takes the output frames.
 */
using NAudio.Wave;

namespace WaveEditor
{
    public class NAudioChangeSampleRateSampleProvider : ISampleProvider
    {
        private readonly ChangeSampleRateResampler resampler;
        private readonly WaveFormat outFormat;
        private readonly ISampleProvider source;
        private readonly int channels;
        /// <summary>
        /// Kept so that ChangeSampleRate scales from the construction rate instead of compounding
        /// earlier factors.
        /// </summary>
        private int origNewSampleRate;

        public NAudioChangeSampleRateSampleProvider(ISampleProvider source, int newSampleRate)
        {
            channels = source.WaveFormat.Channels;
            outFormat = WaveFormat.CreateIeeeFloatWaveFormat(newSampleRate, channels);
            this.source = source;
            this.resampler = new ChangeSampleRateResampler();
            this.resampler.SetMode(true, 2, false, 64, 32);
            this.resampler.SetFilterParms(0.693f, 0.707f);
            this.resampler.SetFeedMode(false);
            this.resampler.SetRates(source.WaveFormat.SampleRate, newSampleRate);
            origNewSampleRate = newSampleRate;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            // count is in samples across all channels; e.g. count 1024 with 2 channels asks for
            // 512 output frames, and the returned frame count is multiplied back into samples.
            int outNeeded = count / channels;
            float[] rawBuf;
            int rawBufOffset;
            int num = resampler.ResamplePrepare(outNeeded, outFormat.Channels, out rawBuf, out rawBufOffset);
            int inAvailable = (source.Read(rawBuf, rawBufOffset, num * channels) / channels);
            return this.resampler.ResampleOut(buffer, offset, inAvailable, outNeeded, channels) * channels;
        }

        public WaveFormat WaveFormat => outFormat;

        public void ChangeSampleRate(float factor)
        {
            // WaveFormat keeps reporting newSampleRate while the resampler converts to
            // origNewSampleRate * factor; e.g. 44100 * 0.5 = 22050.
            resampler.SetRates(source.WaveFormat.SampleRate, origNewSampleRate * factor);
        }
    }
}
