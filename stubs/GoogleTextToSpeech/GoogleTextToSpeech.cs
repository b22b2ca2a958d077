// Stand-in for Google Cloud Text-to-Speech (Google.Cloud.TextToSpeech.V1, not served by NuGet here): the members
// the library calls. Its voices are espeak-ng's; speech is rendered by espeak-ng and converted by sox to Linear16.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Stubs.Espeak;

namespace Google.Cloud.TextToSpeech.V1
{
    public class TextToSpeechClient
    {
        private readonly string credentialsPath;

        private TextToSpeechClient(string credentialsPath)
        {
            this.credentialsPath = credentialsPath;
        }

        // The SSML of the last speech request, as the caller sent it.
        public static string LastSsml { get; private set; }

        // Takes the key file that GOOGLE_APPLICATION_CREDENTIALS names; its content is not checked.
        public static TextToSpeechClient Create()
        {
            return new TextToSpeechClient(Environment.GetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS"));
        }

        // The service refuses a caller that named no key file.
        public Task<ListVoicesResponse> ListVoicesAsync(ListVoicesRequest request)
        {
            if (string.IsNullOrEmpty(credentialsPath))
            {
                throw new RpcException(new Status(StatusCode.Unauthenticated, "No key file was named."));
            }
            return Task.Run(() => new ListVoicesResponse
            {
                Voices = EspeakNg.Voices().Select(voice => new Voice
                {
                    Name = voice.Name,
                    LanguageCodes = new List<string> { voice.Language },
                    SsmlGender = voice.Gender == "F" ? SsmlVoiceGender.Female : SsmlVoiceGender.Male,
                    NaturalSampleRateHertz = 22050 // espeak-ng's own rate
                }).ToList()
            });
        }

        // Linear16, the one encoding here: headerless 16-bit mono PCM at SampleRateHertz.
        public Task<SynthesizeSpeechResponse> SynthesizeSpeechAsync(SynthesisInput input, VoiceSelectionParams voice, AudioConfig audioConfig)
        {
            LastSsml = input.Ssml;
            return Task.Run(() => new SynthesizeSpeechResponse
            {
                AudioContent = ByteString.CopyFrom(EspeakNg.ToPcm(EspeakNg.Speak(input.Ssml, voice.Name, true), audioConfig.SampleRateHertz))
            });
        }
    }

    public enum SsmlVoiceGender
    {
        Male,
        Female
    }

    public enum AudioEncoding
    {
        Linear16
    }

    public class Voice
    {
        public string Name { get; set; }

        public List<string> LanguageCodes { get; set; }

        public SsmlVoiceGender SsmlGender { get; set; }

        public int NaturalSampleRateHertz { get; set; }
    }

    public class ListVoicesRequest
    {
    }

    public class ListVoicesResponse
    {
        public List<Voice> Voices { get; set; }
    }

    public class SynthesisInput
    {
        public string Ssml { get; set; }
    }

    public class VoiceSelectionParams
    {
        public string Name { get; set; }

        public string LanguageCode { get; set; }

        public SsmlVoiceGender SsmlGender { get; set; }
    }

    public class AudioConfig
    {
        public AudioEncoding AudioEncoding { get; set; }

        public int SampleRateHertz { get; set; }
    }

    public class SynthesizeSpeechResponse
    {
        public ByteString AudioContent { get; set; }
    }
}
