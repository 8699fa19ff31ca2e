/*
 * Declares cursor actions, combinable cursor kinds, playback states, and the contract an audio
 * player fulfils: load a file, play, pause, seek, change rate and dispose.
 */
using System;
using System.Windows.Forms;

namespace WaveEditor {
    public enum CursorActionEnum {
        Show,
        Hide,
        Clear
    }

    /// <summary>
    /// Values are distinct bits, so several cursor kinds can be combined in one value.
    /// </summary>
    [Flags]
    public enum CursorTypeEnum {
        BlinkCursor = 0x01,
        AudioCursor = 0x02,
        Marker = 0x04,
        MarkerMove = 0x08
    }

    public enum AudioPlaybackStateEnum {
        Playing,
        Stopped,
        Paused        
    }

    interface IAudioPlayer {               
        AudioPlaybackStateEnum AudioPlaybackState { get; }
        double CurrentTotalSeconds { get; }
        double TotalTotalSeconds { get; }

        void InitAudioPlayer(string fileName, EventHandler<EventArgs> handler = null);
        void DisposeAudioPlayer();
        void Play();
        void SetPosition(float position);
        void Pause();
        void ChangeSampleRate(float sampleRateDivide);
    }
}
