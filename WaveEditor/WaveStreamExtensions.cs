/*
 * Position helpers for NAudio wave streams; they convert seconds to bytes and keep positions on
 * whole sample frames.
 */
using System;
using NAudio.Wave;

namespace WaveEditor
{
    public static class WaveStreamExtensions
    {
        public static void SetPosition(this WaveStream strm, long position)
        {
            // Rounds down to a multiple of BlockAlign and then clamps to 0..Length; e.g.
            // BlockAlign 4 and position 10 give 8.
            var delta = position % strm.WaveFormat.BlockAlign;

            var new_posn = Math.Max(0, Math.Min(strm.Length, position - delta));

            strm.Position = new_posn;

        }
        public static void SetPosition(this WaveStream strm, double seconds)
        {
            // e.g. 1.5 s at 176400 bytes per second gives byte 264600.
            strm.SetPosition((long)(seconds * strm.WaveFormat.AverageBytesPerSecond));
        }
        public static void SetPosition(this WaveStream strm, TimeSpan time)
        {
            strm.SetPosition(time.TotalSeconds);
        }
        public static void Seek(this WaveStream strm, double offset)
        {
            // A negative offset moves backward, and the clamp in SetPosition keeps the result at 0
            // or more.
            strm.SetPosition(strm.Position + (long)(offset * strm.WaveFormat.AverageBytesPerSecond));
        }
    }
}
