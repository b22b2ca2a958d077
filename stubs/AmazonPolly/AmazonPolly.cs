// Stand-in for the Amazon Polly SDK (AWSSDK.Polly, not served by NuGet here): the members the library calls.
// Its voices are espeak-ng's; speech is rendered by espeak-ng and converted by sox to the PCM rate asked for.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Amazon.Polly.Model;
using Amazon.Runtime;
using Stubs.Espeak;

namespace Amazon.Polly
{
    public class AmazonPollyClient
    {
        private readonly AWSCredentials credentials;

        /// <summary>
        /// The region is ignored here, whereas the real client sends its requests to that region's
        /// endpoint.
        /// </summary>
        public AmazonPollyClient(AWSCredentials credentials, RegionEndpoint region)
        {
            this.credentials = credentials;
        }

        // The text (SSML) of the last speech request, as the caller sent it.
        public static string LastSsml { get; private set; }

        // The service refuses a caller without an access key (BasicAWSCredentials holds none for an empty key).
        public Task<DescribeVoicesResponse> DescribeVoicesAsync(DescribeVoicesRequest request)
        {
            if (credentials.GetCredentials() == null)
            {
                throw new AmazonPollyException("No access key was given.");
            }
            return Task.Run(() => new DescribeVoicesResponse
            {
                Voices = EspeakNg.Voices().Select(voice => new Voice
                {
                    Id = new VoiceId(voice.Name),
                    Name = voice.Name,
                    LanguageCode = new LanguageCode(voice.Language),
                    LanguageName = voice.Language,
                    SupportedEngines = new List<string> { "standard", Engine.Neural.Value }
                }).ToList()
            });
        }

        // Pcm, the one output format here: headerless 16-bit mono PCM at SampleRate.
        public Task<SynthesizeSpeechResponse> SynthesizeSpeechAsync(SynthesizeSpeechRequest request)
        {
            LastSsml = request.Text;
            // Engine and OutputFormat are ignored here, so the audio is always raw PCM; the real
            // service also returns mp3 or ogg_vorbis when asked. Unlike DescribeVoicesAsync, this
            // call checks no credentials, while the real client needs them for every request.
            return Task.Run(() =>
            {
                byte[] wav = EspeakNg.Speak(request.Text, request.VoiceId.Value, request.TextType == TextType.Ssml);
                return new SynthesizeSpeechResponse { AudioStream = new MemoryStream(EspeakNg.ToPcm(wav, int.Parse(request.SampleRate))) };
            });
        }
    }

    public class AmazonPollyException : AmazonServiceException
    {
        public AmazonPollyException(string message) : base(message)
        {
        }
    }

    public class Engine : ConstantClass
    {
        public static readonly Engine Neural = new Engine("neural");

        public Engine(string value) : base(value)
        {
        }

        public static Engine FindValue(string value) => FindValue<Engine>(value);
    }

    public class VoiceId : ConstantClass
    {
        public VoiceId(string value) : base(value)
        {
        }
    }

    public class LanguageCode : ConstantClass
    {
        public LanguageCode(string value) : base(value)
        {
        }
    }

    public class OutputFormat : ConstantClass
    {
        public static readonly OutputFormat Pcm = new OutputFormat("pcm");

        public OutputFormat(string value) : base(value)
        {
        }
    }

    public class TextType : ConstantClass
    {
        public static readonly TextType Ssml = new TextType("ssml");

        public TextType(string value) : base(value)
        {
        }
    }
}

namespace Amazon.Polly.Model
{
    public class Voice
    {
        public VoiceId Id { get; set; }

        public string Name { get; set; }

        public LanguageCode LanguageCode { get; set; }

        public string LanguageName { get; set; }

        public List<string> SupportedEngines { get; set; }
    }

    public class DescribeVoicesRequest
    {
    }

    public class DescribeVoicesResponse
    {
        public List<Voice> Voices { get; set; }
    }

    public class SynthesizeSpeechRequest
    {
        public VoiceId VoiceId { get; set; }

        public Engine Engine { get; set; }

        public OutputFormat OutputFormat { get; set; }

        public string SampleRate { get; set; }

        public TextType TextType { get; set; }

        public string Text { get; set; }
    }

    public class SynthesizeSpeechResponse
    {
        public Stream AudioStream { get; set; }
    }
}
