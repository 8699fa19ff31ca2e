/*
 * Checks AudioAnalysis and its feature extractors against the generated mix of speech, silence and
 * a chord. Most tests build an analysis with AudioAnalysis.Create on a fresh copy of the mix, then
 * check the class probabilities, the .sfr cache and the boundaries that Segmentation2018 finds.
 * The remaining tests feed small hand-made inputs to DeltaFeatures, PercentileBuffer and
 * Statistics. Mean turns the per-window class rows into one averaged vector over a time span, so
 * regions can be compared without depending on exact window positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WaveEditor;
using Xunit;

namespace Tests
{
    public class AnalysisTests
    {
        /// <summary>Mean class probabilities over the statistics windows between from and to seconds.</summary>
        private static float[] Mean(AudioAnalysis aa, float from, float to)
        {
            // Window i sits at i * StatStepInSec seconds and both ends of the span are inclusive,
            // so with a 1 s step Mean(aa, 1, 4) averages rows 1 to 4; if no window falls in the
            // span, Average throws on the empty list.
            var rows = aa.Classes.Where((x, i) => i * aa.StatStepInSec >= from && i * aa.StatStepInSec <= to).ToList();
            // Averages column j over the selected rows, giving one mean probability per class in
            // ClassNames order.
            return Enumerable.Range(0, aa.ClassNames.Count).Select(j => rows.Average(x => x[j])).ToArray();
        }

        [Theory]
        [InlineData(ClassifierTypeEnum.FourClassLogistic, 4)]
        [InlineData(ClassifierTypeEnum.FiveClassLogistic, 5)]
        [InlineData(ClassifierTypeEnum.TwoClassLogistic, 2)]
        public void LogisticClassifierFindsSpeech(ClassifierTypeEnum type, int classes)
        {
            // A fresh copy has no .sfr beside it, so the analysis is computed with the asked
            // classifier rather than read from an earlier cache.
            var aa = AudioAnalysis.Create(Recording.CopyOfMix(), type);

            Assert.Equal(classes, aa.ClassNames.Count);
            // Every row must be a probability distribution, summing to 1 within rounding.
            Assert.All(aa.Classes, x => Assert.InRange(x.Sum(), 0.999f, 1.001f));
            int speech = aa.ClassNames.IndexOf("speech");
            // Skips a second at each edge of the speech so windows that reach into the silence are
            // left out.
            float[] onSpeech = Mean(aa, 1, Recording.SpeechEnd - 1);
            // Speech must be the most likely class on average over the speech, for each of the
            // three classifiers.
            Assert.Equal(speech, Array.IndexOf(onSpeech, onSpeech.Max()));
            // Two seconds are trimmed from each end of the 20 s chord so only windows well inside
            // it count; there, speech must average below one half.
            Assert.True(Mean(aa, Recording.ChordStart + 2, Recording.ChordEnd - 2)[speech] < 0.5f);
            // Neighbouring statistics windows share all but one step of frames, also across the
            // reads of the file, so the energy share moves by less than step / window.
            Assert.All(aa.EnergyPerc.Skip(1).Zip(aa.EnergyPerc, (x, y) => Math.Abs(x - y)), d => Assert.InRange(d, 0, 0.1f));
        }

        [Fact]
        public void DeepClassifierRunsThroughTheStandIn()
        {
            // The model is read relative to the working directory, as from SeFiRe's output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // With every row at 0.25 no class leads, so the last assertion only shows that Segment
            // still returns boundaries from flat probabilities.
            var aa = AudioAnalysis.Create(Recording.CopyOfMix(), ClassifierTypeEnum.FourClassDeep);

            Assert.Equal(new[] { "solo", "choir", "instrumental", "speech" }, aa.ClassNames);
            Assert.NotEmpty(aa.Classes);
            Assert.All(aa.Classes, x => Assert.Equal(new[] { 0.25f, 0.25f, 0.25f, 0.25f }, x));
            Assert.NotEmpty(new Segmentation2018(aa).Segment());
        }

        [Fact]
        public void CacheIsReusedUnlessIgnored()
        {
            string file = Recording.CopyOfMix();
            var first = AudioAnalysis.Create(file, ClassifierTypeEnum.FourClassLogistic);
            // The first Create leaves a cache beside the recording, with the same name and the
            // .sfr extension.
            Assert.True(File.Exists(Path.ChangeExtension(file, ".sfr")));

            // A different classifier is asked for, yet the asserts below expect the cached
            // FourClassLogistic result back.
            var cached = AudioAnalysis.Create(file, ClassifierTypeEnum.TwoClassLogistic);
            Assert.Equal(ClassifierTypeEnum.FourClassLogistic, cached.ClassifierType);
            Assert.Equal(first.Gpk, cached.Gpk);
            Assert.Equal(first.Classes, cached.Classes);
            Assert.Equal(first.StatStepInSec, cached.StatStepInSec);

            // With true as the third argument, Create analyses again with the asked classifier
            // instead of reusing the cache.
            var again = AudioAnalysis.Create(file, ClassifierTypeEnum.TwoClassLogistic, true);
            Assert.Equal(ClassifierTypeEnum.TwoClassLogistic, again.ClassifierType);
            Assert.Equal(2, again.ClassNames.Count);
        }

        [Fact]
        public void SegmentationFindsTheChord()
        {
            var aa = AudioAnalysis.Create(Recording.CopyOfMix(), ClassifierTypeEnum.FourClassLogistic);
            var boundaries = new Segmentation2018(aa, 0.8f).Segment();

            Assert.Contains(boundaries, x => Math.Abs(x - Recording.ChordStart) < 2);
            // The second boundary is expected within 2 s of ChordEnd + 3, where the silence after
            // the chord ends and speech resumes.
            Assert.Contains(boundaries, x => Math.Abs(x - (Recording.ChordEnd + 3)) < 2);
            // Passing 30 as the third constructor argument must give strictly fewer boundaries
            // than leaving it out.
            Assert.True(new Segmentation2018(aa, 0.8f, 30).Segment().Count < boundaries.Count);

            // 22 s gives one silence step more than there are class steps.
            Assert.NotEmpty(new Segmentation2018(AudioAnalysis.Create(Recording.Sine(22, Recording.Rate, 1), ClassifierTypeEnum.FourClassLogistic)).Segment());
        }

        [Fact]
        public void DeltasAreCentredUpToTheLastFrame()
        {
            var energy = new EnergyFeatureExtractor(0.05f, 0.0232f);
            var cepstrum = new CepstrumAndEntropy(CepstrumAndEntropy.Features.Entropy, 0.05f);
            var deltas = new DeltaFeatures(new[] { "ΔE_var", "Δmfcc-2_std" });
            deltas.Initialize(Recording.Rate, 1);
            // E is the ramp 0 to 5, and each mfcc frame is (i, 2i), so its second coefficient is a
            // ramp of slope 2.
            energy.Results["E"] = Enumerable.Range(0, 6).Select(i => (float)i).ToList();
            cepstrum.Results["mfcc"] = Enumerable.Range(0, 6).Select(i => new[] { (float)i, 2f * i }).ToList();

            // The sample buffer is empty, so the deltas can only come from the Results filled in
            // above.
            deltas.AnalyzeData(new float[0], 0, true, new List<FeatureExtractor> { cepstrum, energy, deltas });

            // A ramp of slope 1, repeated at both ends.
            var expected = new[] { 0.5f, 0.8f, 1f, 1f, 0.8f, 0.5f };
            // Rounded to three decimals so float noise does not break the exact comparison.
            Assert.Equal(expected, ((List<float>)deltas.Results["ΔE"]).Select(x => (float)Math.Round(x, 3)));
            // Column 1 of Δmfcc must be the E deltas doubled, matching its slope-2 input.
            Assert.Equal(expected.Select(x => 2 * x), ((List<float[]>)deltas.Results["Δmfcc"]).Select(x => (float)Math.Round(x[1], 3)));
        }

        [Fact]
        public void PercentileBufferGivesOneMedianPerInput()
        {
            // Zero prefill before a negative first value; windows [0 -3 -3] to [-3 -3 0].
            var negative = new PercentileBuffer(3, false);
            // Four inputs must give exactly four medians, so the prefill neither adds nor drops
            // values.
            negative.AddRange(new[] { -3f, -3f, -3f, -3f });
            negative.EndInput();
            Assert.Equal(new[] { -3f, -3f, -3f, -3f }, negative.AllValues);

            // Filled with the first and the last input: windows [1 1 5], [1 5 2], [5 2 2].
            var filled = new PercentileBuffer(3, true);
            filled.AddRange(new[] { 1f, 5f, 2f });
            filled.EndInput();
            Assert.Equal(new[] { 1f, 2f, 2f }, filled.AllValues);

            // A window of two averages its pair.
            var pair = new PercentileBuffer(2, false);
            pair.AddRange(new[] { 4f, 6f });
            // No EndInput here; (0 + 4) / 2 = 2 pairs the zero prefill with the first input and (4
            // + 6) / 2 = 5 the two inputs.
            Assert.Equal(new[] { 2f, 5f }, pair.AllValues);
        }

        [Fact]
        public void StatisticsGiveTheEnergyShareWhenAVectorFeatureComesFirst()
        {
            // The spectrum extractor is listed before E, and Statistics asks for spectrum# and
            // E_mean with the arguments 2 and 0.25.
            var pipe = new List<FeatureExtractor> { new FreqSpectrum(0.05f, 0.0143f), new EnergyFeatureExtractor(0.05f, 0.0143f), new Statistics(new List<string> { "spectrum#", "E_mean" }, 2, 0.25f) };
            pipe.ForEach(x => x.Initialize(Recording.Rate, 1));
            // Three seconds at 22050 Hz is 66150 samples of a 440 Hz sine at amplitude 0.5.
            var sine = Enumerable.Range(0, 3 * Recording.Rate).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / Recording.Rate)).ToArray();

            // Each extractor gets the whole signal in list order, and the list itself is passed to
            // every call.
            pipe.ForEach(x => x.AnalyzeData(sine, sine.Length, true, pipe));

            var stats = pipe[2].Results;
            Assert.NotEmpty((List<float>)stats["E_mean"]);
            // Epercent is not asked for by name, yet it must exist with one value per E_mean
            // value.
            Assert.Equal(((List<float>)stats["E_mean"]).Count, ((List<float>)stats["Epercent"]).Count);
        }
    }
}
