using System;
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
            var rows = aa.Classes.Where((x, i) => i * aa.StatStepInSec >= from && i * aa.StatStepInSec <= to).ToList();
            return Enumerable.Range(0, aa.ClassNames.Count).Select(j => rows.Average(x => x[j])).ToArray();
        }

        [Theory]
        [InlineData(ClassifierTypeEnum.FourClassLogistic, 4)]
        [InlineData(ClassifierTypeEnum.FiveClassLogistic, 5)]
        [InlineData(ClassifierTypeEnum.TwoClassLogistic, 2)]
        public void LogisticClassifierFindsSpeech(ClassifierTypeEnum type, int classes)
        {
            var aa = AudioAnalysis.Create(Recording.CopyOfMix(), type);

            Assert.Equal(classes, aa.ClassNames.Count);
            Assert.All(aa.Classes, x => Assert.InRange(x.Sum(), 0.999f, 1.001f));
            int speech = aa.ClassNames.IndexOf("speech");
            float[] onSpeech = Mean(aa, 1, Recording.SpeechEnd - 1);
            Assert.Equal(speech, Array.IndexOf(onSpeech, onSpeech.Max()));
            Assert.True(Mean(aa, Recording.ChordStart + 2, Recording.ChordEnd - 2)[speech] < 0.5f);
        }

        [Fact]
        public void DeepClassifierRunsThroughTheStandIn()
        {
            // The model is read relative to the working directory, as from SeFiRe's output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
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
            Assert.True(File.Exists(Path.ChangeExtension(file, ".sfr")));

            var cached = AudioAnalysis.Create(file, ClassifierTypeEnum.TwoClassLogistic);
            Assert.Equal(ClassifierTypeEnum.FourClassLogistic, cached.ClassifierType);
            Assert.Equal(first.Gpk, cached.Gpk);
            Assert.Equal(first.Classes, cached.Classes);
            Assert.Equal(first.StatStepInSec, cached.StatStepInSec);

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
            Assert.Contains(boundaries, x => Math.Abs(x - (Recording.ChordEnd + 3)) < 2);
            Assert.True(new Segmentation2018(aa, 0.8f, 30).Segment().Count < boundaries.Count);
        }
    }
}
