/*
 * Names the kinds of feature extraction stages and the classifier variants, which differ by class
 * count and by logistic or deep model.
 */
namespace WaveEditor {
    public enum FeatureExtractorType {
        Gpk,
        Resampler,
        CepstrumAndEntropy,
        Spectrum,
        MelSpectrum,
        ZeroCrosing,
        Energy,
        DeltaFeatures,
        Statistics,
        Classifier
    }    

    public enum ClassifierTypeEnum {
        TwoClassLogistic,
        FiveClassLogistic,
        FourClassLogistic,
        FourClassDeep
    }
}
