/*
 * HTTP client for the Uberduck service that lists voices and turns text into speech audio.
 * ListVoicesAsync makes two GET requests, one for the voice catalogue and one for per-voice like
 * and dislike counts. It joins them on a name|voicemodel_uuid key, then keeps active voices and,
 * when asked, those at or above a quality rank. GenerateSpeechAsync POSTs the text with HTTP Basic
 * credentials and returns the response body buffered in memory. The UBERDUCK_BASE_URL environment
 * variable can replace the base address, and Dispose or the finalizer releases the owned
 * HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public class UberduckClient : IDisposable
{
    private readonly string _key;
    private readonly string _secret;

    private const string UberduckApiBaseUrl = "https://api.uberduck.ai/";

    private readonly HttpClient _httpClient;

    public UberduckClient(string key, string secret)
    {
        _key = key;
        _secret = secret;

        // The two-minute timeout applies to every request, including slow speech generation.
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(2),
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("UBERDUCK_BASE_URL") ?? UberduckApiBaseUrl)
        };
    }

    ~UberduckClient()
    {
        Dispose();
    }

    public void Dispose()
    {
        _httpClient?.Dispose();
    }

    public async Task<MemoryStream> GenerateSpeechAsync(VoiceModel voice, string text)
    {
        try
        {
            var body = new JObject();

            body["voice"] = voice.Name;
            body["model_id"] = voice.ModelId;
            body["voicemodel_uuid"] = voice.VoiceModelUuid;
            body["speech"] = text;

            var headers = new Dictionary<string, string>();
            // Basic scheme: key and secret joined by a colon, then Base64 of the UTF-8 bytes; key
            // a and secret b give a:b and so YTpi.
            var credentials = _key + ":" + _secret;
            credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
            headers["Authorization"] = "Basic " + credentials;

            // Times the POST call alone; copying the body below is not counted.
            var stopwatch = Stopwatch.StartNew();

            var response =
                    await AsyncExt.PostStringAsync(_httpClient, "speak", body.ToString(), "application/json", headers: headers);

            stopwatch.Stop();

            // The elapsed time goes both to the Serilog debug log and to the console.
            Log.Debug(string.Format("Speech request finished after {0}ms.", stopwatch.Elapsed.TotalMilliseconds));
            Console.WriteLine(string.Format("Speech generated after {0}ms.", stopwatch.Elapsed.TotalMilliseconds));

            // A null from PostStringAsync yields null without an exception.
            if (response == null)
            {
                Log.Error("No response received for speech request.");
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                var memoryStream = new MemoryStream();

                // Copies the body into memory in 16 KB chunks so the network stream can be
                // disposed; Position is then reset to 0 for the caller.
                using (var str = await response.Content.ReadAsStreamAsync())
                {
                    byte[] buffer = new byte[16384];
                    int read;
                    while ((read = await str.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, read);
                    }
                }
                memoryStream.Position = 0;

                return memoryStream;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Exception calling the Uberduck API");
            throw new HttpResponseStatusException(ex.Message);
        }

        // Reached on a non-success status, which returns null and discards the error body.
        return null;
    }

    /// <summary>
    /// Fetches the catalogue before the stats, one after the other; if either request fails, its
    /// HttpResponseStatusException propagates and no list is returned.
    /// </summary>
    public async Task<List<VoiceModel>> ListVoicesAsync(int minimumRank = 0)
    {
        var voices = await FetchVoicesAsync().ConfigureAwait(false);
        var stats = await GetVoiceStats().ConfigureAwait(false);

        foreach (var voice in voices)
        {
            // The key must be built the same way as in GetVoiceStats; a voice with no matching
            // stats entry keeps whatever vote and quality values it already had.
            if (stats.TryGetValue(voice.Name + "|" + voice.VoiceModelUuid, out var stat))
            {
                voice.TotalVotes = stat.TotalVotes;
                voice.Likes = stat.Likes;
                voice.Dislikes = stat.Dislikes;
                voice.Quality = stat.Quality;
            }
        }

        IEnumerable<VoiceModel> result = voices.Where(a => a.IsActive);

        // A rank of 0 or below skips this filter; with rank 85, a voice of quality 84 is dropped
        // and one of quality 85 is kept.
        if (minimumRank > 0)
        {
            result = result.Where(a => a.Quality >= minimumRank);
        }

        return result.ToList();
    }

    private async Task<List<VoiceModel>> FetchVoicesAsync()
    {
        try
        {
            var response = await AsyncExt.SendWithHeadersAsync(_httpClient, "voices");

            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    // The root of the reply must itself be a JSON array of voice objects.
                    var result = (await response.ReadJsonAsync()).Value<JArray>();

                    var sValidVoices = new List<VoiceModel>();

                    using (var enumerator = result.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var current = enumerator.Current;

                            var model = new VoiceModel();
                            model.Category = current.Value<string>("category");
                            model.DisplayName = current.Value<string>("display_name");
                            model.Name = current.Value<string>("name");
                            model.Language = current.Value<string>("language");

                            // An empty or missing language counts as english, and each voice
                            // starts with locale en-US.
                            if (string.IsNullOrEmpty(model.Language))
                            {
                                model.Language = "english";
                            }

                            model.Locale = "en-US";
                            model.VoiceModelUuid = current.Value<string>("voicemodel_uuid");
                            model.ModelId = current.Value<string>("model_id");
                            model.Controls = current.Value<bool>("controls");
                            model.IsActive = current.Value<bool>("active");
                            model.IsPrimary = current.Value<bool>("is_primary");
                            model.IsPrivate = current.Value<bool>("is_private");

                            // Only spanish, german, french and portuguese change the locale,
                            // compared without regard to case; every other language keeps en-US.
                            var langStr = model.Language.ToLowerInvariant();

                            if (langStr == "spanish")
                            {
                                model.Locale = "es-ES";
                            }
                            else if (langStr == "german")
                            {
                                model.Locale = "de-DE";
                            }
                            else if (langStr == "french")
                            {
                                model.Locale = "fr-FR";
                            }
                            else if (langStr == "portuguese")
                            {
                                model.Locale = "pt-BR";
                            }

                            sValidVoices.Add(model);
                        }
                    }

                    return sValidVoices;
                }

                var responseContent = await response.Content.ReadAsStringAsync();
                throw new HttpResponseStatusException(response.StatusCode, responseContent);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Exception calling the Uberduck API");
            // An HttpResponseStatusException thrown above for a bad status is rethrown as is,
            // keeping its status code; any other error is wrapped using its message.
            throw ex as HttpResponseStatusException ?? new HttpResponseStatusException(ex.Message);
        }

        // Reached only when the response is null: the result is an empty catalogue rather than an
        // error.
        return new List<VoiceModel>();
    }

    private async Task<Dictionary<string, VoiceUsageStats>> GetVoiceStats()
    {
        try
        {
            // The meme-names reply supplies like and dislike counts per voice, which
            // ListVoicesAsync merges into the catalogue.
            var response = await AsyncExt.SendWithHeadersAsync(_httpClient, "meme-names");

            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = (await response.ReadJsonAsync()).Value<JArray>();

                    var sValidStats = new Dictionary<string, VoiceUsageStats>();

                    using (var enumerator = result.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var current = enumerator.Current;

                            var model = new VoiceUsageStats();
                            model.Voice = current.Value<string>("voice");
                            model.VoiceModelUuid = current.Value<string>("voicemodel_uuid");
                            model.Likes = current.Value<long>("likes");
                            model.Dislikes = current.Value<long>("dislikes");

                            // Uses the same name|uuid format that ListVoicesAsync looks up; for
                            // example, a voice v with UUID u becomes v|u.
                            string key = model.Voice + "|" + model.VoiceModelUuid;

                            // When the reply repeats a key, the first entry wins and later ones
                            // are ignored.
                            if (!sValidStats.ContainsKey(key))
                            {
                                sValidStats.Add(key, model);
                            }
                        }
                    }

                    return sValidStats;
                }

                var responseContent = await response.Content.ReadAsStringAsync();
                throw new HttpResponseStatusException(response.StatusCode, responseContent);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Exception trying to get memes");
            throw ex as HttpResponseStatusException ?? new HttpResponseStatusException(ex.Message);
        }

        // A null response yields an empty map, so no voice gets stats copied onto it.
        return new Dictionary<string, VoiceUsageStats>();
    }
}
