/*
 * Calls a text-to-speech web service to list voices and to turn text into audio. Both requests
 * POST JSON through AsyncExt.PostStringAsync with the API key as the Authorization header. They go
 * to a base address that the TTSMONSTER_BASE_URL environment variable can replace. Speech takes
 * two round trips: the POST returns a URL, and the client then downloads that WAV and strips its
 * header with NAudio's WaveFileReader. Failures are logged with Serilog and rethrown as
 * HttpResponseStatusException carrying only the original message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using Serilog;

public class TtsMonsterClient
{
    private readonly string _key;

    private const string TtsMonsterApiBaseUrl = "https://api.console.tts.monster/";

    private readonly HttpClient _httpClient;

    public TtsMonsterClient(string key, string secret)
    {
        _key = key;

        // The two-minute timeout covers both the generate call and the later audio download.
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(2),
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("TTSMONSTER_BASE_URL") ?? TtsMonsterApiBaseUrl)
        };
    }

    public async Task<List<TtsMonsterVoiceData>> GetVoicesAsync()
    {
        try
        {
            var response = await AsyncExt.PostStringAsync(_httpClient, "voices", "{}", "application/json", headers: GetHeaders());

            // A null response skips to the end and yields an empty list instead of throwing.
            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    var voices = new List<TtsMonsterVoiceData>();

                    // If the reply lacks a voices array, the loop throws on null, and the catch
                    // below turns that into HttpResponseStatusException.
                    foreach (var current in (await response.ReadJsonAsync()).Value<JArray>("voices"))
                    {
                        var voice = new TtsMonsterVoiceData();
                        voice.VoiceId = current.Value<string>("voice_id");
                        voice.Name = current.Value<string>("name");
                        voices.Add(voice);
                    }

                    return voices;
                }

                // This exception is caught by the block below, which logs it and rethrows a new
                // one built from its message alone.
                var responseContent = await response.Content.ReadAsStringAsync();
                throw new HttpResponseStatusException(response.StatusCode, responseContent);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Exception calling the TTS Monster API");
            throw new HttpResponseStatusException(ex.Message);
        }

        return new List<TtsMonsterVoiceData>();
    }

    // The service answers with the address of a WAV file (32 kHz, 16-bit, mono); its samples are returned.
    public async Task<MemoryStream> GetAudioAsync(TtsMonsterVoiceData voice, string text)
    {
        try
        {
            var body = new JObject();

            body["voice_id"] = voice.VoiceId;
            body["message"] = text;

            var response = await AsyncExt.PostStringAsync(_httpClient, "generate", body.ToString(), "application/json", headers: GetHeaders());

            if (response == null)
            {
                Log.Error("No response received for speech request.");
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                var url = (await response.ReadJsonAsync()).Value<string>("url");
                var memoryStream = new MemoryStream();

                // WaveFileReader parses the RIFF header and its reads return only the data chunk,
                // so memoryStream ends up holding bare PCM samples.
                using (var reader = new WaveFileReader(new MemoryStream(await _httpClient.GetByteArrayAsync(url))))
                {
                    await reader.CopyToAsync(memoryStream);
                }
                // Rewound so the caller reads from the first sample.
                memoryStream.Position = 0;

                return memoryStream;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Exception calling the TTS Monster API");
            throw new HttpResponseStatusException(ex.Message);
        }

        // Reached on a non-success status: generation returns null rather than throwing, unlike
        // voice listing.
        return null;
    }

    private Dictionary<string, string> GetHeaders()
    {
        // The service takes the API key alone as the Authorization value.
        return new Dictionary<string, string> { ["Authorization"] = _key };
    }
}
