/*
 * Plays one audio file at a time through NAudio: AudioFileReader, then a sample-rate-changing
 * provider, then WaveOut. InitAudioPlayer has to run first. The control methods do nothing when
 * the player is not initialized, but the two time properties need an initialized reader. The
 * player's stop event is forwarded to the caller's handler, with this player as sender.
 */
using System;
using NAudio.Wave;

namespace WaveEditor
{
    public class NAudioAudioPlayer : IAudioPlayer
    {
        private WaveOut m_WaveOut;
        private AudioFileReader m_AudioFileReader;

        private NAudioChangeSampleRateSampleProvider m_SampleProvider;

        private string m_FileName;

        private EventHandler<EventArgs> stoppedHandler;

        public AudioPlaybackStateEnum AudioPlaybackState
        {
            get
            {
                // With no WaveOut the switch value is null, and the method falls through to
                // Stopped.
                switch (m_WaveOut ?.PlaybackState)
                {
                    case PlaybackState.Playing:
                        return AudioPlaybackStateEnum.Playing;
                    case PlaybackState.Stopped:
                        return AudioPlaybackStateEnum.Stopped;
                    case PlaybackState.Paused:
                        return AudioPlaybackStateEnum.Paused;
                }

                return AudioPlaybackStateEnum.Stopped;
            }
        }

        public double CurrentTotalSeconds
        {
            get {
                return m_AudioFileReader.CurrentTime.TotalSeconds;
            }
        }

       
        public double TotalTotalSeconds
        {
            get
            {
                return m_AudioFileReader.TotalTime.TotalSeconds;
            }
        }

        private void StoppedHandler(object sender, EventArgs e)
        {
            stoppedHandler?.Invoke(this, new EventArgs());
        }
        public void InitAudioPlayer(string fileName, EventHandler<EventArgs> handler = null)
        {

            // If the same file is already loaded, the existing player, its position and its
            // earlier handler are kept, and the new handler is ignored.
            if (m_WaveOut != null && fileName == m_FileName)
            {
                return;
            }

            // Releases the previous file before a new one is opened.
            DisposeAudioPlayer();

            m_WaveOut = new WaveOut();
            m_AudioFileReader = new AudioFileReader(fileName);
            // Starting at the file's own rate leaves playback unchanged until ChangeSampleRate is
            // called.
            m_SampleProvider = new NAudioChangeSampleRateSampleProvider(m_AudioFileReader, m_AudioFileReader.WaveFormat.SampleRate);
            // The false argument keeps float samples rather than converting them to 16-bit.
            m_WaveOut.Init(m_SampleProvider, false);
            m_FileName = fileName;
            stoppedHandler = handler;

            // NAudio raises PlaybackStopped both on Stop and when the end of the file is reached.
            m_WaveOut.PlaybackStopped += StoppedHandler;
        }

        public void DisposeAudioPlayer()
        {
            // Playback is stopped before the reader and device are disposed.
            m_WaveOut?.Stop();

            m_AudioFileReader?.Dispose();
            m_WaveOut?.Dispose();

            m_AudioFileReader = null;
            m_WaveOut = null;
            m_FileName = null;
        }

        public void Play()
        {
            m_WaveOut?.Play();
        }

        public void SetPosition(float position)
        {
            m_AudioFileReader?.SetPosition(position);
        }

        public void Pause()
        {
            m_WaveOut?.Pause();
        }

        public void ChangeSampleRate(float sampleRateDivide)
        {
            // This does nothing until InitAudioPlayer has created the provider.
            m_SampleProvider?.ChangeSampleRate(sampleRateDivide);
        }
    }
}
