// Stand-in for System.Speech's synthesizer (System.Speech.Synthesis, SAPI5, Windows only): the installed voices
// are espeak-ng's, and SSML is rendered by espeak-ng into the output stream in the format asked for
// (or played on the stand-in's default audio device, stubs/WindowsAudio).
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Speech.AudioFormat;
using System.Threading;
using NAudio.Wave;
using Stubs.Espeak;

namespace System.Speech.Synthesis
{
    public class VoiceInfo
    {
        internal VoiceInfo(string name, CultureInfo culture)
        {
            Name = name;
            Culture = culture;
        }

        public string Name { get; }

        public CultureInfo Culture { get; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(VoiceInfo voiceInfo)
        {
            VoiceInfo = voiceInfo;
        }

        public VoiceInfo VoiceInfo { get; }

        public bool Enabled { get; } = true;
    }

    public class SpeechSynthesizer
    {
        private Stream output;
        private SpeechAudioFormatInfo format;
        private VoiceInfo voice;

        // -10 (slowest) to 10 (fastest); 0 is espeak-ng's 175 words a minute, +-10 three times faster or slower.
        public int Rate { get; set; }

        // 0 to 100.
        public int Volume { get; set; } = 100;

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            return EspeakNg.Voices().Select(espeakVoice => new InstalledVoice(new VoiceInfo(espeakVoice.Name, CultureOf(espeakVoice.Language)))).ToList().AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            voice = GetInstalledVoices().Select(installed => installed.VoiceInfo).FirstOrDefault(info => info.Name == name)
                ?? throw new ArgumentException("Cannot set voice. No matching voice is installed: " + name);
        }

        public void SetOutputToDefaultAudioDevice()
        {
            output = null;
        }

        public void SetOutputToAudioStream(Stream audioDestination, SpeechAudioFormatInfo formatInfo)
        {
            output = audioDestination;
            format = formatInfo;
        }

        // Writes headerless PCM, as SAPI does to an audio stream. The selected voice speaks: espeak-ng would
        // otherwise take the voice from the speak element's xml:lang.
        public void SpeakSsml(string textToSpeak)
        {
            if (voice != null)
            {
                int start = textToSpeak.IndexOf('>', textToSpeak.IndexOf("<speak", StringComparison.Ordinal)) + 1;
                int end = textToSpeak.LastIndexOf("</speak>", StringComparison.Ordinal);
                textToSpeak = textToSpeak.Substring(0, start) + "<voice name=\"" + voice.Name + "\">" + textToSpeak.Substring(start, end - start) + "</voice>" + textToSpeak.Substring(end);
            }
            byte[] wav = EspeakNg.Speak(textToSpeak, voice?.Name, true, (int)(175 * Math.Pow(3, Rate / 10.0)), null, Volume);
            if (output == null)
            {
                PlayOnDefaultDevice(wav);
                return;
            }
            byte[] pcm = EspeakNg.ToPcm(wav, format.SampleRate, format.BitsPerSample, format.Channels);
            output.Write(pcm, 0, pcm.Length);
        }

        private static void PlayOnDefaultDevice(byte[] wav)
        {
            using (var done = new ManualResetEventSlim(false))
            using (var player = new WasapiOut())
            {
                player.PlaybackStopped += (sender, e) => done.Set();
                player.Init(new WaveFileReader(new MemoryStream(wav)).ToSampleProvider());
                player.Play();
                done.Wait();
            }
        }

        private static CultureInfo CultureOf(string language)
        {
            try
            {
                return CultureInfo.GetCultureInfo(language);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
