/*
 * Plays short 8000 Hz mono sines through NAudioAudioPlayer and uses wall-clock timing to check
 * three things: the position advances, the end callback fires with the state back at Stopped, and
 * ChangeSampleRate changes the playback speed.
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
    public class PlaybackTests
    {
        [Fact]
        public void PlayAdvancesAndEnds()
        {
            string file = Recording.Sine(1, 8000, 1);
            var ended = new ManualResetEventSlim();
            var player = new NAudioAudioPlayer();
            player.InitAudioPlayer(file, (s, e) => ended.Set());
            player.Play();
            Thread.Sleep(250);
            Assert.Equal(AudioPlaybackStateEnum.Playing, player.AudioPlaybackState);
            // After 250 ms of a 1 s file, the position must be past the start and short of the
            // end.
            Assert.InRange(player.CurrentTotalSeconds, 0.05, 0.95);

            Assert.True(ended.Wait(5000));
            Assert.Equal(AudioPlaybackStateEnum.Stopped, player.AudioPlaybackState);
            player.DisposeAudioPlayer();
        }

        [Fact]
        public void SpeedFactorsScaleTheRate()
        {
            string file = Recording.Sine(5, 8000, 1);
            var player = new NAudioAudioPlayer();
            player.InitAudioPlayer(file);
            player.Play();

            // Seconds of audio advanced per second of wall time.
            double Rate(float factor)
            {
                // Measured over 500 ms of playback after the change: the position gained divided
                // by the elapsed wall time gives the speed.
                player.ChangeSampleRate(factor);
                double start = player.CurrentTotalSeconds;
                var sw = Stopwatch.StartNew();
                Thread.Sleep(500);
                return (player.CurrentTotalSeconds - start) / sw.Elapsed.TotalSeconds;
            }
            double half = Rate(2f), twice = Rate(0.5f);
            player.DisposeAudioPlayer();

            // 0.5 against 2 times the wall-clock rate.
            Assert.InRange(twice / half, 2.5, 6);
        }
    }
}
