/*
 * Configures the Tensorflow labeller: 22050 Hz input, a frequency spectrum and energy sharing one
 * step, statistics over a 2 s window, and the Tensorflow classifier at the end.
 */
using System.Collections.Generic;

namespace WaveEditor
{
    internal class AudioLabellerTensorflow : AudioLabeller
    {
        /// <summary>
        /// At 22050 Hz this is round(315.3) = 315 samples per step.
        /// </summary>
        private const float StepSizeInSec = 0.0143f;

        public AudioLabellerTensorflow()
        {
            SampleRate = 22050;
            // This shortens the base statistics window from 3 s to 2 s.
            StatWinSizeInSec = 2f;
        }


        protected override List<FeatureExtractor> GetExtractors()
        {
            // The chain has no CepstrumAndEntropy, so the base class takes its main step size from
            // FreqSpectrum.
            return new List<FeatureExtractor>()
            {
                new GpkFeatureExtractor(),
                new FreqSpectrum(WinSizeInSec, StepSizeInSec),
                new EnergyFeatureExtractor(WinSizeInSec, StepSizeInSec),
                new Statistics(new List<string>() { "E_mean", "spectrum#" }, StatWinSizeInSec, StatStepSizeInSec),
                new TensorflowClassifier()
            };
        }


    }
}
