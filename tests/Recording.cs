using System;
using System.Diagnostics;
using System.IO;
using NAudio.Wave;
using Xunit;

// The tests share the settings, the stand-ins' static state and, under Mono, one WinForms
// message queue per thread, and some measure wall time: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Test recordings at 22050 Hz mono: espeak-ng speech, 3 s of silence, a 20 s tremolo chord,
    /// 3 s of silence and speech again. Made once per test run in the output folder.
    /// </summary>
    static class Recording
    {
        public const int Rate = 22050;
        private static readonly Lazy<string> s_Mix = new Lazy<string>(MakeMix);

        public static string Dir { get; } = MakeDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recordings"));

        private static string MakeDir(string dir)
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            return Directory.CreateDirectory(dir).FullName;
        }

        /// <summary>A fresh copy of the mix, so that each test has its own .sfr cache.</summary>
        public static string CopyOfMix()
        {
            string copy = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".wav");
            File.Copy(s_Mix.Value, copy);
            return copy;
        }

        /// <summary>Where the speech ends and the chord begins and ends, in seconds.</summary>
        public static float SpeechEnd, ChordStart, ChordEnd;

        private static string MakeMix()
        {
            string speech = Path.Combine(Dir, "speech.wav");
            var p = Process.Start(new ProcessStartInfo("espeak-ng", "-s 150 -w \"" + speech + "\" \"The weather today is mild, with a light wind from the west. " +
                "In the afternoon some clouds may bring a short shower, but the evening will be dry and calm.\"") { UseShellExecute = false });
            p.WaitForExit();

            string mix = Path.Combine(Dir, "mix.wav");
            using (var reader = new WaveFileReader(speech))
            using (var writer = new WaveFileWriter(mix, new WaveFormat(Rate, 16, 1)))
            {
                var samples = reader.ToSampleProvider();
                var buffer = new float[Rate];
                int n;
                while ((n = samples.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.WriteSamples(buffer, 0, n);
                }
                SpeechEnd = (float)reader.TotalTime.TotalSeconds;
                Write(writer, 3, t => 0);
                ChordStart = SpeechEnd + 3;
                Write(writer, 20, t => (float)(0.25 * (Math.Sin(2 * Math.PI * 440 * t) + Math.Sin(2 * Math.PI * 660 * t)) * (1 - 0.4 * (0.5 + 0.5 * Math.Sin(2 * Math.PI * 2 * t)))));
                ChordEnd = ChordStart + 20;
                Write(writer, 3, t => 0);
                reader.Position = 0;
                while ((n = samples.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.WriteSamples(buffer, 0, n);
                }
            }
            return mix;
        }

        /// <summary>A 440 Hz sine of amplitude 0.5 on every channel, in a new file.</summary>
        public static string Sine(double seconds, int rate, int channels)
        {
            string file = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".wav");
            using (var writer = new WaveFileWriter(file, new WaveFormat(rate, 16, channels)))
            {
                for (int i = 0; i < seconds * rate * channels; i++)
                {
                    writer.WriteSample(0.5f * (float)Math.Sin(2 * Math.PI * 440 * (i / channels) / rate));
                }
            }
            return file;
        }

        private static void Write(WaveFileWriter writer, int seconds, Func<double, float> signal)
        {
            for (int i = 0; i < seconds * Rate; i++)
            {
                writer.WriteSample(signal((double)i / Rate));
            }
        }
    }
}
