// Stand-in for System.Speech's audio format types (System.Speech.AudioFormat, Windows only).
namespace System.Speech.AudioFormat
{
    /// <summary>
    /// Each enum has one member here; System.Speech also has Eight and Mono.
    /// </summary>
    public enum AudioBitsPerSample
    {
        Sixteen = 16
    }

    public enum AudioChannel
    {
        Stereo = 2
    }

    public class SpeechAudioFormatInfo
    {
        internal readonly int SampleRate;
        internal readonly int BitsPerSample;
        internal readonly int Channels;

        public SpeechAudioFormatInfo(int samplesPerSecond, AudioBitsPerSample bitsPerSample, AudioChannel channel)
        {
            SampleRate = samplesPerSecond;
            BitsPerSample = (int)bitsPerSample;
            Channels = (int)channel;
        }
    }
}
