/*
 * Runs BassAudioReader and BassAudioPlayer on one-second 440 Hz stereo sines at 44100 Hz. The
 * reader test checks the conversion to mono at 22050 Hz by counting samples and measuring the
 * peak. The player test takes one player through play, pause, seek and the end-of-file callback,
 * timing each step with sleeps and a stopwatch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NAudio.Wave;
using WaveEditor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BassAudioReader and BassAudioPlayer over the Bass.Net stand-in.
    /// </summary>
    public class BassTests
    {
        [Fact]
        public void ReaderGivesMonoSamplesAtTheAskedRate()
        {
            // One second of stereo at 44100 Hz, to be read back as mono at 22050 Hz.
            string file = Recording.Sine(1, 44100, 2);
            int total = 0;
            float peak = 0;
            using (var reader = new BassAudioReader(file, 22050))
            {
                Assert.Equal(22050, reader.SampleRate);
                Assert.Equal(1, reader.Channels);
                var buf = new float[4096];
                int n;
                // Bounded, so a reader that never ends fails instead of hanging.
                while (total < 2 * 22050 && (n = reader.Read(buf, 0, buf.Length)) > 0)
                {
                    total += n;
                    for (int i = 0; i < n; i++) peak = Math.Max(peak, Math.Abs(buf[i]));
                }
            }
            // One second at 22050 Hz is 22050 samples; the range allows 450 fewer or 50 more.
            Assert.InRange(total, 21600, 22100);
            // The sine was written at amplitude 0.5 on both channels, so the mono peak must stay
            // near 0.5.
            Assert.InRange(peak, 0.4f, 0.6f);
        }

        [Fact]
        public void PlayerPlaysPausesSeeksAndEnds()
        {
            string file = Recording.Sine(1, 44100, 2);
            var player = new BassAudioPlayer();
            var ended = new ManualResetEventSlim();
            try
            {
                // The callback runs when playback reaches the end and sets the event that the last
                // step waits on.
                player.InitAudioPlayer(file, (s, e) => ended.Set());
                Assert.InRange(player.TotalTotalSeconds, 0.99, 1.01);

                player.Play();
                Thread.Sleep(300);
                Assert.Equal(AudioPlaybackStateEnum.Playing, player.AudioPlaybackState);
                // 300 ms of sleep is matched loosely, from 0.15 s to 0.6 s, because of timing
                // jitter.
                Assert.InRange(player.CurrentTotalSeconds, 0.15, 0.6);

                player.Pause();
                double paused = player.CurrentTotalSeconds;
                Thread.Sleep(150);
                // A paused player reports Stopped, and its position must not move while paused.
                Assert.Equal(AudioPlaybackStateEnum.Stopped, player.AudioPlaybackState);
                Assert.Equal(paused, player.CurrentTotalSeconds);

                player.SetPosition(0.7f);
                Assert.InRange(player.CurrentTotalSeconds, 0.69, 0.71);

                var clock = Stopwatch.StartNew();
                player.Play();
                Assert.True(ended.Wait(3000));
                // From 0.7 s only about 0.3 s is left, so the end must come after 0.2 s and within
                // a second.
                Assert.InRange(clock.Elapsed.TotalSeconds, 0.2, 1.0);
                Assert.InRange(player.CurrentTotalSeconds, 0.99, 1.01);
            }
            finally
            {
                // Runs even when an assertion above fails.
                player.DisposeAudioPlayer();
            }
        }
    }
}
