/*
 * Runs a whole audio file through a chain of feature extractors and collects their outputs into an
 * AudioAnalysis. A subclass supplies the chain, and ReadAndProcessAudio reads the file in
 * fixed-size blocks. Each block goes to every extractor in list order, then that block's gpk
 * bytes, class probabilities, silence values and energy percentages are appended to the analysis.
 * The result lists are looked up once, before the loop, and copied after every block, so each
 * extractor has to refill the same list instance for every block. After the last block, window and
 * step sizes are derived from the cepstrum or spectrum step. Create maps a classifier type to a
 * subclass.
 */
using System.Collections.Generic;

namespace WaveEditor
{
    abstract class AudioLabeller
    {
        public int SampleRate { get; protected set; } = 11025;
        public float WinSizeInSec { get; } = 0.05f;
        public float StatWinSizeInSec { get; protected set; } = 3f;

        public static int GlobalTime = 0;

        public float StatStepSizeInSec { get; } = 0.25f;
        

        protected abstract List<FeatureExtractor> GetExtractors();

        public void ReadAndProcessAudio(string fileName, AudioAnalysis aa)
        {
            List<FeatureExtractor> lstExtractors = GetExtractors();
            // Each read requests 1 << 15 = 32768 values.
            int nBufferSize = 1 << 15;

            float[] outBuf = new float[nBufferSize];
            bool bIsLastFrame = false;


            using (NAudioAudioReader fr = new NAudioAudioReader(fileName, SampleRate))
            {
                lstExtractors.ForEach(x => x.Initialize(fr.SampleRate, fr.Channels));

                // The reference is taken once. Each AddRange after a block copies whatever the gpk
                // extractor holds at that moment.
                List<byte> gpkBuffer = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Gpk).Results["gpk"] as List<byte>;


                aa.Gpk = new List<byte>(10000);

                aa.SampleRate = fr.SampleRate;


                List<float[]> classifierBuffer = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Classifier).Results["probabilities"] as List<float[]>;

                aa.Classes = new List<float[]>();
                aa.ClassNames = (FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Classifier) as Classifier).ClassNames;

                // Silence buffers
                aa.Silence = new List<float>();
                aa.EnergyPerc = new List<float>();

                var eBuf = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Energy) as EnergyFeatureExtractor;
                var statBuf = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Statistics) as Statistics;


                // Do Analysis
                while (!bIsLastFrame)
                {
                    var nRead = fr.Read(outBuf, 0, outBuf.Length);
                    // A read that returns fewer values than the buffer holds marks the final
                    // block. If the file fills the last buffer exactly, the next, shorter read
                    // ends the loop instead.
                    bIsLastFrame = nRead != outBuf.Length;

                    // Order matters because every extractor receives the whole list and can read
                    // results that earlier extractors produced in the same block. This is how the
                    // classifier, placed last, reads the statistics.
                    lstExtractors.ForEach(x => x.AnalyzeData(outBuf, nRead, bIsLastFrame, lstExtractors));

                    aa.Gpk.AddRange(gpkBuffer);

                    aa.Classes.AddRange(classifierBuffer);

                    aa.Silence.AddRange(eBuf.Results["silence"] as List<float>);
                    aa.EnergyPerc.AddRange(statBuf.Results["Epercent"] as List<float>);

                    // The static counter is set to the number of silence values collected so far.
                    GlobalTime = aa.Silence.Count;
                }

                // Finalize, destroy extractors
                lstExtractors.ForEach(x => x.Destroy());



                var cepstrum = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.CepstrumAndEntropy) as CepstrumAndEntropy;
                var spectrum = FeatureExtractor.GetFromPipe(lstExtractors, FeatureExtractorType.Spectrum) as FreqSpectrum;

                // The Tensorflow chain has no CepstrumAndEntropy extractor, so it falls back to
                // the spectrum step. For example, 0.0143 s at 22050 Hz rounds to 315 samples,
                // which gives FeatureStepInSec = 315 / 22050 ≈ 0.0143 s.
                int nMainStepSize = (cepstrum != null ? cepstrum.StepSize : spectrum.StepSize);

                aa.StatStepInSec = ((float) nMainStepSize * statBuf.StatStepSize) / aa.SampleRate;
                aa.FeatureStepInSec = (float)nMainStepSize / aa.SampleRate;


                aa.GpkSizeInSamples = 128;
                // The sizes are expressed in 128-sample gpk units: statistic frames times samples
                // per frame, divided by 128.
                aa.ClassSizeInGpkUnits = ((float)statBuf.StatWinSize * nMainStepSize) / aa.GpkSizeInSamples;
                aa.ClassStepInGpkUnits = ((float)statBuf.StatStepSize * nMainStepSize) / aa.GpkSizeInSamples;
            }
        }

        // Factory method
        public static AudioLabeller Create(ClassifierTypeEnum ct)
        {
            if (ct == ClassifierTypeEnum.FiveClassLogistic)
            {
                return new AudioLabeller5Class();
            }

            if (ct == ClassifierTypeEnum.FourClassDeep)
            {
                return new AudioLabellerTensorflow();
            }

            if (ct == ClassifierTypeEnum.FourClassLogistic)
            {
                return new AudioLabeller4Class();
            }

            if (ct == ClassifierTypeEnum.TwoClassLogistic)
            {
                return new AudioLabeller2Class();
            }


            // Any other enum value produces no labeller.
            return null;
        }
    }
}
