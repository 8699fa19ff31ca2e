// A small replacement for Bass.Net written for this project, with only the members WaveEditor
// calls; BassFx.cs and BassMix.cs hold its add-ons. Decoding and mixing go through NAudio.
// Playback is a plain stand-in for the sound device: nothing is heard, a wall clock moves the
// source position and the END sync fires when it reaches the end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using NAudio.Wave;

namespace Un4seen.Bass
{
    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SAMPLE_FLOAT = 0x100,
        BASS_FX_FREESOURCE = 0x10000,
        BASS_MIXER_END = 0x10000,
        BASS_STREAM_DECODE = 0x200000,
        BASS_MIXER_CHAN_DOWNMIX = 0x400000
    }

    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0,
        BASS_DEVICE_LATENCY = 0x100
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED,
        BASS_ACTIVE_PLAYING,
        BASS_ACTIVE_STALLED,
        BASS_ACTIVE_PAUSED
    }

    public enum BASSSync
    {
        BASS_SYNC_END = 2
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_FREQ = 1,
        BASS_ATTRIB_TEMPO_FREQ = 0x10002
    }

    public enum BASSError
    {
        BASS_ERROR_UNKNOWN = -1,
        BASS_OK = 0,
        BASS_ERROR_ALREADY = 14
    }

    public class BASS_INFO
    {
        public int freq;
    }

    public class BASS_CHANNELINFO
    {
        public int freq;
    }

    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);

    /// <summary>
    /// A stream: a decoded file, a tempo stream over a source, or a mixer.
    /// </summary>
    internal class Channel
    {
        public int Handle, Freq, Chans;
        public AudioFileReader File;   // decoded file: position and length in float bytes
        public ISampleProvider Data;   // what BASS_ChannelGetData reads
        public Channel Src;            // tempo stream: the source it plays
        public float TempoFreq;        // tempo stream: source frames per wall second
        public bool Playing;
        public bool Endless;           // mixer without MIXER_END: silence after its source ends
        public double Last, Carry;     // wall clock at the last step, part frame left over
        public List<Action> Ends = new List<Action>();
    }

    public static class Bass
    {
        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static int s_Next, s_Freq;
        private static Thread s_Device;
        private static BASSError s_Error;

        internal static int Add(Channel c)
        {
            lock (Channels) Channels[c.Handle = ++s_Next] = c;
            return c.Handle;
        }

        internal static Channel Get(int handle)
        {
            lock (Channels)
            {
                Channels.TryGetValue(handle, out Channel c);
                s_Error = c == null ? BASSError.BASS_ERROR_UNKNOWN : BASSError.BASS_OK;
                return c;
            }
        }

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            if (s_Device != null)
            {
                s_Error = BASSError.BASS_ERROR_ALREADY;
                return false;
            }
            s_Freq = freq;
            // A thread of its own, like a sound device's, so a busy thread pool cannot stall it.
            s_Device = new Thread(Run) { IsBackground = true };
            s_Device.Start();
            s_Error = BASSError.BASS_OK;
            return true;
        }

        public static bool BASS_GetInfo(BASS_INFO info)
        {
            info.freq = s_Freq;
            return s_Device != null;
        }

        public static BASSError BASS_ErrorGetCode() => s_Error;

        public static bool BASS_Stop()
        {
            lock (Channels)
                foreach (var c in Channels.Values) c.Playing = false;
            return s_Device != null;
        }

        public static bool BASS_Free()
        {
            if (s_Device == null) return false;
            s_Device = null;
            lock (Channels)
            {
                foreach (var c in Channels.Values) c.File?.Dispose();
                Channels.Clear();
            }
            return true;
        }

        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            if (s_Device == null) return 0;
            try
            {
                var r = new AudioFileReader(file);
                return Add(new Channel { File = r, Data = r, Freq = r.WaveFormat.SampleRate, Chans = r.WaveFormat.Channels });
            }
            catch (Exception)
            {
                s_Error = BASSError.BASS_ERROR_UNKNOWN;
                return 0;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            var c = Get(handle);
            if (c == null) return false;
            lock (Channels) Channels.Remove(handle);
            c.File?.Dispose();
            return true;
        }

        public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle)
        {
            var c = Get(handle);
            return c == null ? null : new BASS_CHANNELINFO { freq = c.Freq };
        }

        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            var c = Get(handle);
            if (c == null) return 0;
            lock (Channels)
            {
                int sync = ++s_Next;
                c.Ends.Add(() => proc(sync, handle, 0, user));
                return sync;
            }
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var c = Get(handle);
            if (c?.Src == null) return false;
            lock (Channels)
            {
                if (restart) c.Src.File.Position = 0;
                c.Last = Clock.Elapsed.TotalSeconds;
                c.Carry = 0;
                c.Playing = true;
            }
            return true;
        }

        public static bool BASS_ChannelStop(int handle)
        {
            var c = Get(handle);
            if (c == null) return false;
            lock (Channels) c.Playing = false;
            return true;
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            return Get(handle)?.Playing == true ? BASSActive.BASS_ACTIVE_PLAYING : BASSActive.BASS_ACTIVE_STOPPED;
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            lock (Channels) return Get(handle)?.File?.Position ?? -1;
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            return Get(handle)?.File?.Length ?? -1;
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            var c = Get(handle);
            return c == null ? -1 : pos / (4.0 * c.Freq * c.Chans);
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            var f = Get(handle)?.File;
            if (f == null) return false;
            lock (Channels) f.Position = (long)(seconds * f.WaveFormat.SampleRate) * f.WaveFormat.BlockAlign;
            return true;
        }

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            var c = Get(handle);
            if (c == null) return false;
            value = attrib == BASSAttribute.BASS_ATTRIB_TEMPO_FREQ ? c.TempoFreq : c.Freq;
            return true;
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            var c = Get(handle);
            if (c?.Src == null || attrib != BASSAttribute.BASS_ATTRIB_TEMPO_FREQ) return false;
            c.TempoFreq = value;
            return true;
        }

        /// <summary>
        /// Answers the bytes read, 0 at the end and -1 for an unknown handle. A mixer made without
        /// MIXER_END never ends: past its source's end it gives silence.
        /// </summary>
        public static int BASS_ChannelGetData(int handle, float[] buffer, int length)
        {
            var c = Get(handle);
            if (c?.Data == null) return -1;
            int n = c.Data.Read(buffer, 0, length / 4);
            if (!c.Endless) return n * 4;
            Array.Clear(buffer, n, length / 4 - n);
            return length / 4 * 4;
        }

        private static void Run()
        {
            for (Thread me = Thread.CurrentThread; s_Device == me; Thread.Sleep(10))
            {
                Step();
            }
        }

        // Device tick: moves the source of each playing tempo stream on by the wall time since the
        // last tick and calls the END syncs, outside the lock, of those that reached the end.
        private static void Step()
        {
            var ended = new List<Action>();
            lock (Channels)
            {
                double now = Clock.Elapsed.TotalSeconds;
                foreach (var c in Channels.Values)
                {
                    if (!c.Playing) continue;
                    var f = c.Src.File;
                    double frames = (now - c.Last) * c.TempoFreq + c.Carry;
                    c.Last = now;
                    c.Carry = frames % 1;
                    f.Position = Math.Min(f.Length, f.Position + (long)frames * f.WaveFormat.BlockAlign);
                    if (f.Position < f.Length) continue;
                    c.Playing = false;
                    ended.AddRange(c.Ends);
                }
            }
            ended.ForEach(a => a());
        }
    }
}
