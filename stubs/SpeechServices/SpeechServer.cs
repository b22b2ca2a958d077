// Stand-in for the Welderia Cloud, CereVoice Cloud, Uberduck and TTS Monster HTTP APIs: one server on 127.0.0.1,
// written from the library's clients' calls. Voices and speech come from espeak-ng, audio formats from sox.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Stubs.Espeak;

namespace Stubs.SpeechServices
{
    public sealed class SpeechServer : IDisposable
    {
        private readonly WebApplication app;
        private readonly string user, password, apiKey, apiSecret;
        private readonly IDictionary<string, (long Likes, long Dislikes)> stats;
        /// <summary>
        /// One token set serves both Welderia and CereVoice here, so a token from either sign-in is
        /// accepted by the other. Each real service honours only the tokens it issued itself.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();

        // "http://127.0.0.1:port/"; each service lives under its own folder (see PointClients).
        public string BaseAddress { get; }

        public int Port => new Uri(BaseAddress).Port;

        // The body of the last request received on each path, e.g. LastBodies["/cerevoice/speech"].
        public ConcurrentDictionary<string, string> LastBodies { get; } = new ConcurrentDictionary<string, string>();

        // user/password sign in to Welderia and CereVoice, apiKey/apiSecret to Uberduck, apiKey alone to TTS Monster;
        // stats are Uberduck's likes and dislikes by voice name. port 0 takes a free port.
        public static SpeechServer Start(string user, string password, string apiKey, string apiSecret,
            IDictionary<string, (long Likes, long Dislikes)> stats = null, int port = 0)
        {
            return new SpeechServer(user, password, apiKey, apiSecret, stats, port);
        }

        private SpeechServer(string user, string password, string apiKey, string apiSecret,
            IDictionary<string, (long Likes, long Dislikes)> stats, int port)
        {
            this.user = user;
            this.password = password;
            this.apiKey = apiKey;
            this.apiSecret = apiSecret;
            this.stats = stats ?? new Dictionary<string, (long, long)>();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            MapWelderia();
            MapCereVoice();
            MapUberduck();
            MapTtsMonster();
            app.StartAsync().GetAwaiter().GetResult();
            BaseAddress = app.Urls.First().TrimEnd('/') + "/";
        }

        // Sets the clients' settings (process-wide environment variables) to this server.
        public void PointClients()
        {
            Environment.SetEnvironmentVariable("WELDERIA_BASE_URL", BaseAddress + "welderia/");
            Environment.SetEnvironmentVariable("CEREVOICE_BASE_URL", BaseAddress + "cerevoice/");
            Environment.SetEnvironmentVariable("UBERDUCK_BASE_URL", BaseAddress + "uberduck/");
            Environment.SetEnvironmentVariable("TTSMONSTER_BASE_URL", BaseAddress + "ttsmonster/");
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }

        // Welderia: its paths and keys are the client's placeholder names.
        private void MapWelderia()
        {
            app.MapPost("/welderia/LOGIN_PATH", async context =>
            {
                var body = JsonNode.Parse(await Body(context));
                if ((string)body["USER_NAME_KEY"] != user || (string)body["PASSWORD_KEY"] != password)
                {
                    await Json(context, new JsonObject { ["ERROR_KEY"] = "Wrong user name or password." }, 401);
                    return;
                }
                await Json(context, new JsonObject { ["TOKEN_KEY"] = NewToken() });
            });
            app.MapGet("/welderia/SESSION_PATH", context => Signed(context, "AUTH_SCHEME", "ERROR_KEY", () => Json(context, new JsonObject())));
            app.MapGet("/welderia/VOICES_PATH", context => Signed(context, "AUTH_SCHEME", "ERROR_KEY", () =>
                Json(context, new JsonObject
                {
                    ["VOICES_KEY"] = new JsonArray(EspeakNg.Voices().Select(voice => (JsonNode)new JsonObject
                    {
                        ["ID_KEY"] = voice.Name,
                        ["GENDER_KEY"] = voice.Gender == "F" ? 0 : 1,
                        ["TYPE_KEY"] = "espeak-ng",
                        ["LOCALE_KEY"] = voice.Language,
                        ["LANGUAGE_KEY"] = voice.Language
                    }).ToArray())
                })));
            app.MapPost("/welderia/SYNTHESIZE_PATH", context => Signed(context, "AUTH_SCHEME", "ERROR_KEY", async () =>
            {
                var body = JsonNode.Parse(await Body(context));
                var wav = EspeakNg.Speak((string)body["TEXT_KEY"], Language((string)body["VOICE_KEY"]));
                await Audio(context, EspeakNg.ToPcm(wav, (int)body["OPTION_3_KEY"]), "application/octet-stream");
            }));
        }

        private void MapCereVoice()
        {
            app.MapPost("/cerevoice/oauth/authenticate", async context =>
            {
                string credentials = Convert.ToBase64String(Encoding.Latin1.GetBytes(user + ":" + password));
                if (context.Request.Headers.Authorization.ToString() != "Basic " + credentials)
                {
                    await Json(context, new JsonObject { ["message"] = "Wrong user name or password." }, 401);
                    return;
                }
                // expires_at is reported an hour ahead, but Signed never reads it. A token here
                // stays good until logout or until the server stops, whereas a real service
                // refuses a token once it has expired.
                await Json(context, new JsonObject
                {
                    ["access_token"] = NewToken(),
                    ["expires_at"] = DateTime.UtcNow.AddHours(1).ToString("o")
                });
            });
            app.MapPost("/cerevoice/oauth/logout", context => Signed(context, "Bearer", "message", () =>
            {
                tokens.TryRemove(context.Request.Headers.Authorization.ToString().Split(' ').Last(), out _);
                return Json(context, new JsonObject());
            }));
            app.MapGet("/cerevoice/voice_list", context => Signed(context, "Bearer", "message", () =>
                Json(context, new JsonObject
                {
                    ["Voices"] = new JsonArray(EspeakNg.Voices().Select(voice => (JsonNode)new JsonObject
                    {
                        ["name"] = voice.Name,
                        ["language"] = voice.Language,
                        ["accent"] = voice.Language,
                        ["gender"] = voice.Gender == "F" ? "female" : "male",
                        ["default_sample_rate"] = "22050",
                        ["available_sample_rates"] = new JsonArray(8000, 16000, 22050)
                    }).ToArray())
                })));
            app.MapPost("/cerevoice/speech", context => Signed(context, "Bearer", "message", async () =>
            {
                var query = context.Request.Query;
                string text = await Body(context);
                var wav = EspeakNg.Speak(text, Language(query["voice"]), text.TrimStart().StartsWith("<"));
                int rate = int.Parse(query["sample_rate"]);
                bool raw = query["audio_format"] == "raw";
                await Audio(context, raw ? EspeakNg.ToPcm(wav, rate) : EspeakNg.ToWav(wav, rate), raw ? "application/octet-stream" : "audio/wav");
            }));
        }

        private void MapUberduck()
        {
            app.MapGet("/uberduck/voices", context => Json(context, new JsonArray(EspeakNg.Voices().Select(voice => (JsonNode)new JsonObject
            {
                ["category"] = "espeak-ng",
                ["display_name"] = voice.Name,
                ["name"] = voice.Name,
                ["language"] = voice.Name.Split(' ')[0].ToLowerInvariant(),
                ["voicemodel_uuid"] = Uuid(voice.Name),
                ["model_id"] = voice.Language,
                ["controls"] = false,
                ["active"] = true,
                ["is_primary"] = false,
                ["is_private"] = false
            }).ToArray())));
            app.MapGet("/uberduck/meme-names", context => Json(context, new JsonArray(stats.Select(stat => (JsonNode)new JsonObject
            {
                ["voice"] = stat.Key,
                ["voicemodel_uuid"] = Uuid(stat.Key),
                ["likes"] = stat.Value.Likes,
                ["dislikes"] = stat.Value.Dislikes
            }).ToArray())));
            app.MapPost("/uberduck/speak", context => KeyChecked(context, false, async () =>
            {
                var body = JsonNode.Parse(await Body(context));
                var wav = EspeakNg.Speak((string)body["speech"], (string)body["model_id"]);
                await Audio(context, EspeakNg.ToPcm(wav, 22050), "application/octet-stream");
            }));
        }

        private void MapTtsMonster()
        {
            app.MapPost("/ttsmonster/voices", context => KeyChecked(context, true, () =>
                Json(context, new JsonObject
                {
                    ["voices"] = new JsonArray(EspeakNg.Voices().Select(voice => (JsonNode)new JsonObject
                    {
                        ["voice_id"] = Uuid(voice.Name),
                        ["name"] = voice.Name
                    }).ToArray())
                })));
            app.MapPost("/ttsmonster/generate", context => KeyChecked(context, true, async () =>
            {
                var body = JsonNode.Parse(await Body(context));
                var voice = EspeakNg.Voices().FirstOrDefault(item => Uuid(item.Name) == (string)body["voice_id"]);
                string name = Guid.NewGuid().ToString("N") + ".wav";
                files[name] = EspeakNg.ToWav(EspeakNg.Speak((string)body["message"], voice?.Language), 32000);
                await Json(context, new JsonObject { ["status"] = 200, ["url"] = BaseAddress + "ttsmonster/audio/" + name });
            }));
            app.MapGet("/ttsmonster/audio/{name}", (string name) =>
                files.TryRemove(name, out var wav) ? Results.Bytes(wav, "audio/wav") : Results.NotFound());
        }

        // Runs next when the Authorization header carries a token this server gave out, else answers 401.
        private Task Signed(HttpContext context, string scheme, string errorKey, Func<Task> next)
        {
            string[] authorization = context.Request.Headers.Authorization.ToString().Split(' ');
            if (authorization.Length == 2 && authorization[0] == scheme && tokens.ContainsKey(authorization[1]))
            {
                return next();
            }
            return Json(context, new JsonObject { [errorKey] = "Not signed in." }, 401);
        }

        // Runs next when the Authorization header carries Basic apiKey:apiSecret (keyAlone: apiKey alone), else answers 401.
        private Task KeyChecked(HttpContext context, bool keyAlone, Func<Task> next)
        {
            string credentials = keyAlone ? apiKey : "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(apiKey + ":" + apiSecret));
            if (context.Request.Headers.Authorization.ToString() == credentials)
            {
                return next();
            }
            return Json(context, new JsonObject { ["detail"] = "Invalid API key or secret." }, 401);
        }

        private string NewToken()
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return token;
        }

        private async Task<string> Body(HttpContext context)
        {
            using (var reader = new StreamReader(context.Request.Body))
            {
                string body = await reader.ReadToEndAsync();
                LastBodies[context.Request.Path] = body;
                return body;
            }
        }

        private static string Language(string voiceName)
        {
            return EspeakNg.Voices().FirstOrDefault(voice => voice.Name == voiceName)?.Language;
        }

        /// <summary>
        /// Voice IDs here are an MD5 hash of the espeak-ng voice name, shaped as a GUID, so the
        /// same name always gives the same ID across runs. The real Uberduck and TTS Monster
        /// services assign IDs of their own to their own voices.
        /// </summary>
        private static string Uuid(string name)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name))).ToString();
        }

        private static Task Json(HttpContext context, JsonNode json, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(json.ToJsonString());
        }

        private static Task Audio(HttpContext context, byte[] audio, string contentType)
        {
            context.Response.ContentType = contentType;
            return context.Response.Body.WriteAsync(audio, 0, audio.Length);
        }
    }
}
