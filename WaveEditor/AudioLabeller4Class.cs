/*
 * Configures the four-class labeller: 22050 Hz input and the same extractor chain as the other
 * logistic labellers, ending with the four-class classifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class AudioLabeller4Class : AudioLabeller
    {
        public AudioLabeller4Class()
        {
            // This raises the base rate of 11025 Hz.
            SampleRate = 22050;
        }


        protected override List<FeatureExtractor> GetExtractors()
        {
            // The classifier is created before the list because its AllFeatures decide which
            // deltas and statistics the earlier stages compute. Being last, it sees those values
            // once they have been produced in each block.
            var cls = new Classifier4Class();
           
            return new List<FeatureExtractor>()
            {
                new GpkFeatureExtractor(),
                new CepstrumAndEntropy(CepstrumAndEntropy.Features.Entropy | CepstrumAndEntropy.Features.PitchDensity | CepstrumAndEntropy.Features.FourHzMod | CepstrumAndEntropy.Features.Tonality | CepstrumAndEntropy.Features.Tonality1, this.WinSizeInSec),
                new EnergyFeatureExtractor(this.WinSizeInSec, 0.02321f),
                new DeltaFeatures(cls.AllFeatures.Where(x => x.StartsWith("Δ"))),
                new Statistics(cls.AllFeatures, StatWinSizeInSec, StatStepSizeInSec),
                cls
            };
        }
    }
}
