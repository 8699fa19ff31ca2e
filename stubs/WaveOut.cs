// Plain stand-in for the sound device: NAudio's WaveOut needs winmm.dll, which only Windows has,
// so Stubs.csproj compiles this file only off Windows. Declared in namespace WaveEditor, it wins
// over NAudio.Wave.WaveOut in NAudioAudioPlayer. Nothing is heard: while playing, a background
// thread takes the provider's bytes in step with wall time (AverageBytesPerSecond each second)
// and drops them, as a sound card would consume them.
using System;
using System.Diagnostics;
using System.Threading;
using NAudio.Wave;

namespace WaveEditor
{
    /// <summary>
    /// PlaybackStopped is raised on the pump thread when the provider runs dry, and on the
    /// caller's thread by Stop.
    /// </summary>
    public class WaveOut : IWavePlayer
    {
        private readonly object m_Lock = new object();
        private readonly Stopwatch m_Clock = new Stopwatch();   // runs only while playing
        private IWaveProvider m_Provider;
        private byte[] m_Buffer = new byte[0];
        private long m_Taken;                                   // bytes taken since playback started
        private int m_Run;                                      // bumped on each start and stop, so an old pump thread quits
        private PlaybackState m_State = PlaybackState.Stopped;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public PlaybackState PlaybackState => m_State;

        /// <summary>
        /// Only kept, as nothing is heard.
        /// </summary>
        public float Volume { get; set; } = 1;

        public void Init(IWaveProvider waveProvider)
        {
            m_Provider = waveProvider;
        }

        /// <summary>
        /// Starts from the provider's current position, or resumes after Pause.
        /// </summary>
        public void Play()
        {
            lock (m_Lock)
            {
                if (m_State == PlaybackState.Stopped)
                {
                    m_Taken = 0;
                    m_Clock.Reset();
                    int run = ++m_Run;
                    new Thread(() => Pump(run)) { IsBackground = true }.Start();
                }
                m_State = PlaybackState.Playing;
                m_Clock.Start();
            }
        }

        public void Pause()
        {
            lock (m_Lock)
            {
                if (m_State == PlaybackState.Playing)
                {
                    m_State = PlaybackState.Paused;
                    m_Clock.Stop();
                }
            }
        }

        /// <summary>
        /// Once this returns the provider is no longer read.
        /// </summary>
        public void Stop()
        {
            lock (m_Lock)
            {
                if (m_State == PlaybackState.Stopped)
                    return;
                m_State = PlaybackState.Stopped;
                m_Clock.Stop();
                m_Run++;
            }
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }

        public void Dispose()
        {
            Stop();
        }

        private void Pump(int run)
        {
            WaveFormat format = m_Provider.WaveFormat;
            while (true)
            {
                Thread.Sleep(10);
                lock (m_Lock)
                {
                    if (run != m_Run)
                        return;
                    int due = (int)((long)(m_Clock.Elapsed.TotalSeconds * format.AverageBytesPerSecond) - m_Taken);
                    due -= due % format.BlockAlign;
                    // Nothing is taken while paused; what fell due before the pause follows on resume.
                    if (due <= 0 || m_State != PlaybackState.Playing)
                        continue;
                    if (m_Buffer.Length < due)
                        m_Buffer = new byte[due];
                    m_Taken += due;
                    if (m_Provider.Read(m_Buffer, 0, due) > 0)
                        continue;
                    m_State = PlaybackState.Stopped;
                    m_Clock.Stop();
                    m_Run++;
                }
                // Raised outside the lock, so a handler may call back into this player.
                PlaybackStopped?.Invoke(this, new StoppedEventArgs());
                return;
            }
        }
    }
}
