// Stand-in for the Azure Speech SDK (Microsoft.CognitiveServices.Speech, not served by NuGet here): the members the
// library calls. Its voices are espeak-ng's; speech is rendered by espeak-ng and converted by sox to the format asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;
using Stubs.Espeak;

namespace Microsoft.CognitiveServices.Speech.Audio
{
    // Where a synthesizer plays; the library passes none and takes the audio from the result.
    public class AudioConfig
    {
    }
}

namespace Microsoft.CognitiveServices.Speech
{
    public enum SpeechSynthesisOutputFormat
    {
        Riff48Khz16BitMonoPcm
    }

    public enum ResultReason
    {
        SynthesizingAudioCompleted,
        Canceled
    }

    public class SpeechConfig
    {
        internal string SubscriptionKey { get; private set; }

        public string SpeechSynthesisVoiceName { get; set; }

        // The key is not checked, nor the region.
        public static SpeechConfig FromSubscription(string subscriptionKey, string region)
        {
            return new SpeechConfig { SubscriptionKey = subscriptionKey };
        }

        // Riff48Khz16BitMonoPcm is the one format here, and the synthesizer always renders it.
        public void SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat format)
        {
        }
    }

    public class VoiceInfo
    {
        public string Name { get; set; }

        public string ShortName { get; set; }

        public string Locale { get; set; }
    }

    public class SynthesisVoicesResult
    {
        public List<VoiceInfo> Voices { get; set; }
    }

    public class SpeechSynthesisResult
    {
        public ResultReason Reason { get; internal set; }

        internal byte[] Audio { get; set; }

        internal Exception Error { get; set; }
    }

    public class SpeechSynthesisCancellationDetails
    {
        public string ErrorCode { get; private set; }

        public string ErrorDetails { get; private set; }

        public static SpeechSynthesisCancellationDetails FromResult(SpeechSynthesisResult result)
        {
            return new SpeechSynthesisCancellationDetails { ErrorCode = result.Error?.GetType().Name, ErrorDetails = result.Error?.Message };
        }
    }

    public class AudioDataStream : IDisposable
    {
        private readonly MemoryStream audio;

        private AudioDataStream(byte[] audio)
        {
            this.audio = new MemoryStream(audio);
        }

        public static AudioDataStream FromResult(SpeechSynthesisResult result)
        {
            return new AudioDataStream(result.Audio);
        }

        public uint ReadData(byte[] buffer)
        {
            return (uint)audio.Read(buffer, 0, buffer.Length);
        }

        public void Dispose()
        {
            audio.Dispose();
        }
    }

    public class SpeechSynthesizer : IDisposable
    {
        private readonly SpeechConfig config;

        public SpeechSynthesizer(SpeechConfig config) : this(config, null)
        {
        }

        public SpeechSynthesizer(SpeechConfig config, AudioConfig audioConfig)
        {
            this.config = config;
        }

        // Holds no native resources here: each request runs espeak-ng to its end.
        public void Dispose()
        {
        }

        // The SSML of the last speech request, as the caller sent it.
        public static string LastSsml { get; private set; }

        // The service refuses a caller without a subscription key. An empty locale lists every voice.
        public Task<SynthesisVoicesResult> GetVoicesAsync(string locale)
        {
            if (string.IsNullOrEmpty(config.SubscriptionKey))
            {
                throw new UnauthorizedAccessException("No subscription key was given.");
            }
            return Task.Run(() => new SynthesisVoicesResult
            {
                Voices = EspeakNg.Voices()
                    .Where(voice => string.IsNullOrEmpty(locale) || voice.Language == locale)
                    .Select(voice => new VoiceInfo { Name = voice.Name, ShortName = voice.Name, Locale = voice.Language })
                    .ToList()
            });
        }

        // Speaks with the config's voice; the audio is a WAV file (RIFF header included), 48 kHz, 16-bit, mono.
        // A synthesis that fails ends Canceled, with the error in its cancellation details.
        public Task<SpeechSynthesisResult> SpeakSsmlAsync(string ssml)
        {
            LastSsml = ssml;
            return Task.Run(() =>
            {
                try
                {
                    byte[] wav = EspeakNg.Speak(ssml, config.SpeechSynthesisVoiceName, true);
                    return new SpeechSynthesisResult { Reason = ResultReason.SynthesizingAudioCompleted, Audio = EspeakNg.ToWav(wav, 48000) };
                }
                catch (Exception e)
                {
                    return new SpeechSynthesisResult { Reason = ResultReason.Canceled, Error = e };
                }
            });
        }
    }
}
