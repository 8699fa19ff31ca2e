/*
 * Base class for classifier stages. At construction it registers its probability buffer under
 * "probabilities" so the labeller can fetch that list once and copy it after every block.
 */
using System.Collections.Generic;

namespace WaveEditor
{
    abstract class Classifier : FeatureExtractor
    {
        public abstract List<string> ClassNames { get; }
        public abstract List<string> AllFeatures { get; }

        protected List<float[]> ResultBuffer = new List<float[]>(1000);

        protected Classifier() : base()
        {
            // Subclasses have to refill this same instance rather than replace it.
            Results.Add("probabilities", ResultBuffer);
        }


        public override FeatureExtractorType WhatIDo => FeatureExtractorType.Classifier;
    }
}
