/*
 * Turns a speech item into SSML, sends it to Google Cloud Text-to-Speech, and plays the returned
 * 16-bit PCM audio through the base player's device output. The constructor points the Google
 * client at a credentials file. GetVoicesAsync fetches and caches the voice list. SynthesizeAsync
 * needs each item's VoiceSource to be a Google Voice object such as those, and Speak blocks on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Google.Cloud.TextToSpeech.V1;
using NAudio.Wave;
using Speaker.Enums;
using Speaker.Models;

internal class GoogleTtsProvider : SpeechPlayer
{
    private readonly TextToSpeechClient _googleTtsClient;
    private List<Voice> _voices;
    private readonly List<string> _acceptedChars = new List<string> {"x", "c", "v", "b", "n"};

    public GoogleTtsProvider(string googleAuthFilePath)
    {
        // Set before Create because the client reads its credentials from this variable when it is
        // built; the setting applies to the whole process.
        Environment.SetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS", googleAuthFilePath);

        _googleTtsClient = TextToSpeechClient.Create();
        CurrentVoice = VoiceType.Google;
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        var response = await _googleTtsClient.ListVoicesAsync(new ListVoicesRequest()).ConfigureAwait(false);
        _voices = new List<Voice>();
        foreach (var voice in response.Voices)
            _voices.Add(voice);

        var mapped = new List<VoiceDescriptor>();
        // Callers get descriptors sorted by name, while _voices keeps the order the service
        // returned.
        mapped.AddRange(_voices.Select(v => new VoiceDescriptor(v)).OrderBy(v => v.Name));

        return mapped;
    }

    public override void Speak(SpeechItem item)
    {
        // Blocks the caller until synthesis and playback setup finish, and any failure surfaces
        // wrapped in an AggregateException.
        SynthesizeAsync(item).Wait();
    }

    internal async Task SynthesizeAsync(SpeechItem item)
    {
        // If VoiceSource is not a Voice this is null, and the first use of chosenVoice below
        // throws.
        var chosenVoice = item.VoiceSource as Voice;
        // The text goes through TextExtensions.LastWord and is then XML-escaped so characters such
        // as < and & cannot break the SSML.
        var statement = SecurityElement.Escape(TextExtensions.LastWord(item.Text));
        var prosody = new List<string>();

        // Example: Pitch 2 gives 110, which is kept, while Pitch 0 gives exactly 100 and adds no
        // prosody entry; results are clamped to -200..200.
        var rate = 100d + item.Pitch * 5d;
        if (rate != 100d)
        {
            if (rate < -200d)
                rate = -200d;
            if (rate > 200d)
                rate = 200d;
            prosody.Add("" + rate.ToString("") + "");
        }

        // Example: Rate 1.2 gives about 1, while Rate 1 gives 0 and adds nothing; results are
        // clamped to -100..100.
        var pitch = (1d - item.Rate) * 5d * -1d;
        if (pitch != 0d)
        {
            if (pitch < -100d)
                pitch = -100d;
            if (pitch > 100d)
                pitch = 100d;
            prosody.Add("" + pitch.ToString("") + "");
        }

        var builder = new StringBuilder();
        builder.Append("<speak>");
        if (prosody.Count > 0)
        {
            var attributes = string.Join("", prosody);
            builder.Append("" + attributes + "");
            builder.Append(statement);
            builder.Append("");
        }
        else
        {
            builder.Append(statement);
        }
        builder.Append("</speak>");
        item.Label = builder.ToString();
        item.TextLength = item.Text.Length;
        item.MarkupLength = builder.Length;

        var audioConfig = new AudioConfig
        {
            AudioEncoding = AudioEncoding.Linear16,
            SampleRateHertz = chosenVoice.NaturalSampleRateHertz
        };

        // load into a memory stream
        var response = await _googleTtsClient.SynthesizeSpeechAsync(new SynthesisInput
        {
            Ssml = item.Label
        }, new VoiceSelectionParams
        {
            Name = chosenVoice.Name,
            LanguageCode = chosenVoice.LanguageCodes[0],
            SsmlGender = chosenVoice.SsmlGender
        }, audioConfig);
        using (var ms = new MemoryStream())
        {
            response.AudioContent.WriteTo(ms);
            var bytes = ms.ToArray();
            item.AudioData = bytes;

            // read into audio stream
            var waveFormat = new WaveFormat(chosenVoice.NaturalSampleRateHertz, 16, 1);
            item.AudioFormat = waveFormat;
            var provider = new BufferedWaveProvider(waveFormat);
            // With ReadFully false, reads stop once the buffer drains so playback ends, and the
            // buffer is sized to the whole clip so AddSamples fits it.
            provider.ReadFully = false;
            provider.BufferLength = (int)ms.Length;
            provider.AddSamples(bytes, 0, (int)ms.Length);

            PlayOnDefaultDevice(provider, VoiceType.Google, item.DeviceId, item.Volume);
        }
    }
}
