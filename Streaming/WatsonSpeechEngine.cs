using IBM.Cloud.SDK.Core.Authentication.Iam;
using IBM.Cloud.SDK.Core.Http;
using IBM.Watson.TextToSpeech.v1;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using IBMVoice = IBM.Watson.TextToSpeech.v1.Model.Voice;

/// <summary>
/// TTS module that uses IBM Watson TTS
/// </summary>
class WatsonSpeechEngine : SpeechPlayer {
    TextToSpeechService Service;
    List<IBMVoice> AllVoices;
    readonly List<string> AllowedFormat = new List<string> { "wav", "flac", "mp3", "ogg-vorbis", "ogg-opus" };

    /// <summary>
    /// Sets up the TTS module
    /// </summary>
    /// <param name="apiKey">API key for authentication</param>
    public WatsonSpeechEngine(string apiKey) {
        Environment.SetEnvironmentVariable("TEXT_TO_SPEECH_APIKEY", apiKey);
        this.Service = new TextToSpeechService();
        CurrentVoice = Speaker.Enums.VoiceType.Watson;
    }

    /// <summary>
    /// Get a list of all voices from IBM watson and return them
    /// </summary>
    /// <remarks>See https://cloud.ibm.com/apidocs/text-to-speech#list-voices for documentation</remarks>
    /// <returns>List of all voices</returns>
    public override async Task<List<VoiceDescriptor>> GetVoicesAsync() {
        DetailedResponse<IBM.Watson.TextToSpeech.v1.Model.Voices> result = Service.ListVoices();
        AllVoices = new List<IBMVoice>();

        foreach (IBMVoice voice in result.Result._Voices) {
            AllVoices.Add(voice);
        }

        List<VoiceDescriptor> tempVoices = new List<VoiceDescriptor>();
        IEnumerable<VoiceDescriptor> sortedVoices = AllVoices.Select(v => new VoiceDescriptor(v)).OrderBy(e => e.Name);
        tempVoices.AddRange(sortedVoices);

        return tempVoices;
    }

    /// <summary>
    /// Speak text that is given and wait until it has been handed to the player
    /// </summary>
    /// <param name="textToSpeak">Text which you wish to speak</param>
    public override void Speak(SpeechItem textToSpeak) {
        SynthesizeAsync(textToSpeak).Wait();
    }

    /// <summary>
    /// Speak text that is given, using IBM watson TTS
    /// </summary>
    /// <remarks>See https://cloud.ibm.com/apidocs/text-to-speech#synthesize-audio for documentation</remarks>
    /// <param name="textToSpeak">Text which you wish to speak</param>
    internal async Task SynthesizeAsync(SpeechItem textToSpeak) {
        IBMVoice voice = textToSpeak.VoiceSource as IBMVoice;

        List<string> additions = new List<string>();

        double pitch = textToSpeak.Pitch * 5d;
        if (pitch != 0d) {
            if (pitch < -100d) {
                pitch = -100d;
            } else if (pitch > 100d) {
                pitch = 100d;
            }
            additions.Add("PITCH_PREFIX" + pitch.ToString("PITCH_FORMAT") + "PITCH_SUFFIX");
        }

        double rate = (1d - textToSpeak.Rate) * 5d * -1d;
        if (rate != 0d) {
            if (rate < -100d) {
                rate = -100d;
            } else if (rate > 100d) {
                rate = 100d;
            }
            additions.Add("RATE_PREFIX" + rate.ToString("RATE_FORMAT") + "RATE_SUFFIX");
        }

        StringBuilder ssml = new StringBuilder();
        ssml.Append("SPEAK_OPEN");
        if (additions.Count > 0) {
            string joined = string.Join("ADDITION_SEPARATOR", additions);
            ssml.Append("PROSODY_OPEN" + joined + "PROSODY_OPEN_END");
            ssml.Append(SecurityElement.Escape(textToSpeak.Text));
            ssml.Append("PROSODY_CLOSE");
        } else {
            ssml.Append(SecurityElement.Escape(textToSpeak.Text));
        }
        ssml.Append("SPEAK_CLOSE");

        textToSpeak.Label = ssml.ToString();
        textToSpeak.TextLength = textToSpeak.Text.Length;
        textToSpeak.MarkupLength = ssml.Length;

        DetailedResponse<MemoryStream> response = Service.Synthesize(textToSpeak.Label, "AUDIO_ACCEPT", voice.Name, null, null, null, null);
        MemoryStream stream = response.Result;
        byte[] audio = new byte[stream.Length];
        await stream.ReadAsync(audio, 0, audio.Length);

        WaveFormat waveFormat = new WaveFormat(22050, 16, 1);

        // The whole response is available at once, so size the buffer to hold all of it
        BufferedWaveProvider bufferedWaveProvider = new BufferedWaveProvider(waveFormat) {
            ReadFully = false,
            BufferLength = (int)stream.Length
        };
        bufferedWaveProvider.AddSamples(audio, 0, audio.Length);

        textToSpeak.AudioFormat = waveFormat;
        textToSpeak.AudioData = audio;

        PlayOnDefaultDevice(bufferedWaveProvider, Speaker.Enums.VoiceType.Watson, textToSpeak.DeviceId, textToSpeak.Volume);
    }
}
