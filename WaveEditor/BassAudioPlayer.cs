/*
 * Plays one audio file through the BASS library at an adjustable playback rate. InitAudioPlayer
 * initializes BASS on the default output device, opens the file as a float decoding stream and
 * wraps that stream in a tempo stream from the FX add-on. The tempo stream is the one that plays,
 * stops and raises the end-of-stream callback, while position and length are read from the
 * decoding source. Play, Pause, SetPosition and ChangeSampleRate do nothing until InitAudioPlayer
 * has set the handles. DisposeAudioPlayer frees the whole library and clears every handle, so the
 * next InitAudioPlayer starts from scratch.
 */
using System;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace WaveEditor
{
    public class BassAudioPlayer : IAudioPlayer
    {
        public AudioPlaybackStateEnum AudioPlaybackState
        {
            get
            {
                if (m_BassFxStream == null) return AudioPlaybackStateEnum.Stopped;

                // A paused channel is reported as Stopped too, so callers see Playing only while
                // BASS is playing or stalled waiting for data.
                switch(Bass.BASS_ChannelIsActive(m_BassFxStream.Value))
                {
                    case BASSActive.BASS_ACTIVE_PLAYING:
                    case BASSActive.BASS_ACTIVE_STALLED:
                        return AudioPlaybackStateEnum.Playing;
                    case BASSActive.BASS_ACTIVE_PAUSED:
                        return AudioPlaybackStateEnum.Stopped;
                }

                return AudioPlaybackStateEnum.Stopped;
            }
        }
        public double CurrentTotalSeconds
        {
            get
            {
                if (m_BassStream == null) return 0;
                // Position and length come from the decoding source, and BASS converts its byte
                // counts to seconds using that stream's format.
                long lPos = Bass.BASS_ChannelGetPosition(m_BassStream.Value);
                return Bass.BASS_ChannelBytes2Seconds(m_BassStream.Value, lPos); // the elapsed time length 

            }
        }
        public double TotalTotalSeconds
        {
            get
            {
                if (m_BassStream == null) return 0;
                long lPos = Bass.BASS_ChannelGetLength(m_BassStream.Value);
                return Bass.BASS_ChannelBytes2Seconds(m_BassStream.Value, lPos); // the total time length

            }
        }

        private string m_FileName;
        private BASS_INFO m_BassInfo;
        private int? m_BassStream;
        private int? m_BassFxStream;
        private SYNCPROC m_EoSSync;

        private EventHandler<EventArgs> stoppedHandler; 

        public void InitAudioPlayer(string fileName, EventHandler<EventArgs> handler = null)
        {
            // Returns early when this file is already open, keeping the streams; the handler
            // passed in this call is not stored in that case.
            if (m_BassInfo != null && fileName == m_FileName) return;

            DisposeAudioPlayer();
            if (Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT | BASSInit.BASS_DEVICE_LATENCY, IntPtr.Zero))
            {
                m_BassInfo = new BASS_INFO();
                Bass.BASS_GetInfo(m_BassInfo);
            }
            else throw new Exception("Cannot initialize bass audio library!");

            // BASS_STREAM_DECODE makes this a decoding-only stream that the tempo stream pulls
            // from; it is never played directly.
            m_BassStream = Bass.BASS_StreamCreateFile(fileName, 0L, 0L, BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_STREAM_DECODE);
            if (m_BassStream.Value == 0) throw new Exception("Cannot open bass audio file!");

            // The delegate is held in a field so it stays alive for as long as the native library
            // may call it.
            m_EoSSync = SyncFunction;
            
            // BASS_FX_FREESOURCE ties the source's lifetime to the tempo stream, so the source is
            // freed along with it.
            m_BassFxStream = BassFx.BASS_FX_TempoCreate(m_BassStream.Value, BASSFlag.BASS_FX_FREESOURCE);
            Bass.BASS_ChannelSetSync(m_BassFxStream.Value, BASSSync.BASS_SYNC_END, 0, m_EoSSync, IntPtr.Zero);

            m_FileName = fileName;
            stoppedHandler = handler;
        }

        /// <summary>
        /// BASS calls this when the tempo stream reaches its end; it forwards the event to the
        /// handler given to InitAudioPlayer.
        /// </summary>
        private void SyncFunction(int handle, int channel, int data, IntPtr user)
        {
            if (handle == 0) return;
            stoppedHandler?.Invoke(this, new EventArgs());
        }

        public void DisposeAudioPlayer()
        {
            // BASS_Free releases every stream created since BASS_Init, so the handles are only
            // cleared here and not freed one by one.
            Bass.BASS_Stop();
            Bass.BASS_Free();
            m_BassFxStream = null;
            m_BassStream = null;
            m_BassInfo = null;
            m_FileName = null;

        }

        public void Play()
        {
            if (m_BassFxStream != null)
                Bass.BASS_ChannelPlay(m_BassFxStream.Value, false);
        }

        public void SetPosition(float position)
        {
            if (m_BassStream != null)
                Bass.BASS_ChannelSetPosition(m_BassStream.Value, position);
        }

        public void Pause()
        {
            if (m_BassFxStream != null)
                Bass.BASS_ChannelStop(m_BassFxStream.Value);
        }

        public void ChangeSampleRate(float sampleRateDivide)
        {
            if (m_BassFxStream != null)
            {
                float freq = 0;
                Bass.BASS_ChannelGetAttribute(BassFx.BASS_FX_TempoGetSource(m_BassFxStream.Value), BASSAttribute.BASS_ATTRIB_FREQ, ref freq);
                // The output rate is the source rate divided by sampleRateDivide; e.g. a 44100 Hz
                // source with divide 2 plays at 22050 Hz, at half speed and an octave lower.
                Bass.BASS_ChannelSetAttribute(m_BassFxStream.Value, BASSAttribute.BASS_ATTRIB_TEMPO_FREQ, freq / sampleRateDivide);
            }
        }
    }
}
