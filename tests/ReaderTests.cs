/*
 * Writes a 2 s stereo sine at 44100 Hz and checks its measured length. It then checks that
 * NAudioAudioReader returns mono at 22050 Hz with about 44100 samples, and tests the SetPosition
 * and Seek extensions of WaveFileReader.
 */
using System.IO;
using NAudio.Wave;
using WaveEditor;
using Xunit;

namespace Tests
{
    public class ReaderTests
    {
        [Fact]
        public void ReadMeasureAndSeekAFile()
        {
            string file = Recording.Sine(2, 44100, 2);

            Assert.Equal(2.0, NAudioUtils.SoundFileLength(file), 3);

            int total = 0;
            using (var reader = new NAudioAudioReader(file, 22050))
            {
                Assert.Equal(1, reader.Channels);
                Assert.Equal(22050, reader.SampleRate);
                var buffer = new float[4096];
                for (int n; (n = reader.Read(buffer, 0, buffer.Length)) > 0; total += n) { }
            }
            // 2 s at 22050 Hz is 44100 samples, give or take 100.
            Assert.InRange(total, 2 * 22050 - 100, 2 * 22050 + 100);

            using (var stream = new WaveFileReader(file))
            {
                stream.SetPosition(1.5);
                Assert.Equal(1.5, stream.CurrentTime.TotalSeconds, 3);
                // A 16-bit stereo frame is 4 bytes, so the byte position 4003 must land on the
                // frame start at 4000.
                stream.SetPosition(4L * 1000 + 3);
                Assert.Equal(4000, stream.Position);
                // A negative time must end at position 0, and 10 s, past the 2 s end, must end at
                // Length.
                stream.Seek(-5.0);
                Assert.Equal(0, stream.Position);
                stream.Seek(10.0);
                Assert.Equal(stream.Length, stream.Position);
            }
        }
    }
}
