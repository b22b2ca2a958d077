// Stand-in for IBM Watson Text to Speech (IBM.Watson.TextToSpeech.v1 and the IBM.Cloud.SDK.Core parts it uses,
// not served by NuGet here): the members the library calls. Its voices are espeak-ng's; speech is rendered by espeak-ng.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBM.Cloud.SDK.Core.Authentication.Iam;
using IBM.Cloud.SDK.Core.Http;
using IBM.Watson.TextToSpeech.v1.Model;
using Stubs.Espeak;

namespace IBM.Cloud.SDK.Core.Authentication.Iam
{
    // Holds the API key; the service refuses a caller without one. The key itself is not checked.
    public class IamAuthenticator
    {
        private readonly string apiKey;

        public IamAuthenticator(string apiKey)
        {
            this.apiKey = apiKey;
        }

        public void Authenticate()
        {
            if (string.IsNullOrEmpty(apiKey))
            {
                throw new UnauthorizedAccessException("No API key was given.");
            }
        }
    }
}

namespace IBM.Cloud.SDK.Core.Http
{
    public class DetailedResponse<T>
    {
        public T Result { get; set; }
    }
}

namespace IBM.Watson.TextToSpeech.v1.Model
{
    public class Voice
    {
        public string Name { get; set; }

        // "male" or "female"
        public string Gender { get; set; }

        public string Language { get; set; }
    }

    public class Voices
    {
        public List<Voice> _Voices { get; set; }
    }
}

namespace IBM.Watson.TextToSpeech.v1
{
    public class TextToSpeechService
    {
        // The API key comes from the environment variable TEXT_TO_SPEECH_APIKEY, read when the service is made.
        private readonly IamAuthenticator authenticator = new IamAuthenticator(Environment.GetEnvironmentVariable("TEXT_TO_SPEECH_APIKEY"));

        // The text (SSML) of the last speech request, as the caller sent it.
        public static string LastSsml { get; private set; }

        public DetailedResponse<Voices> ListVoices()
        {
            authenticator.Authenticate();
            return new DetailedResponse<Voices>
            {
                Result = new Voices
                {
                    _Voices = EspeakNg.Voices().Select(voice => new Voice
                    {
                        Name = voice.Name,
                        Gender = voice.Gender == "F" ? "female" : "male",
                        Language = voice.Language
                    }).ToList()
                }
            };
        }

        // The library's accept type is a hidden string: the audio is what it reads, headerless 16-bit mono PCM at 22050 Hz.
        // The further options, which the library leaves null, are not used.
        public DetailedResponse<MemoryStream> Synthesize(string text, string accept, string voice, params object[] options)
        {
            LastSsml = text;
            return new DetailedResponse<MemoryStream> { Result = new MemoryStream(EspeakNg.ToPcm(EspeakNg.Speak(text, voice, true), 22050)) };
        }
    }
}
