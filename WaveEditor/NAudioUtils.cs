/*
 * Opens an audio file with NAudio only to return its total duration in seconds, then closes it.
 */
using NAudio.Wave;

namespace WaveEditor
{
    public static class NAudioUtils
    {
        public static double SoundFileLength(string p_FileName)
        {
            using (AudioFileReader aFileReader = new AudioFileReader(p_FileName)) { return aFileReader.TotalTime.TotalSeconds; }
        }
    }
}
