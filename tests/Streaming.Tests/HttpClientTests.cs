using System.Net.Http;
using System.Reflection;
using System.Text;
using Stubs.Espeak;
using Stubs.SpeechServices;
using Xunit;

// One stand-in of the four HTTP voice services for the whole test process; the clients' settings point at it.
// Read SpeechServices.Server before creating a client.
internal static class SpeechServices
{
    public const string User = "streamer", Password = "let-me-in", ApiKey = "key-1", ApiSecret = "secret-1";

    // Uberduck's stats: the liked voice has 9 likes and 1 dislike, the other 1 and 1.
    public const string Liked = "English (America)", Disliked = "English (Great Britain)";

    /// <summary>
    /// Lazy's default mode is thread-safe, so parallel test classes start one server, and
    /// PointClients has run before any caller receives it.
    /// </summary>
    private static readonly Lazy<SpeechServer> server = new Lazy<SpeechServer>(() =>
    {
        var started = SpeechServer.Start(User, Password, ApiKey, ApiSecret,
            new Dictionary<string, (long, long)> { [Liked] = (9, 1), [Disliked] = (1, 1) });
        started.PointClients();
        return started;
    });

    public static SpeechServer Server => server.Value;
}

public class HttpClientTests
{
    private const string Text = "Hello there, this is a test.";

    public HttpClientTests()
    {
        _ = SpeechServices.Server;
    }

    [Fact]
    public async Task WelderiaLogsInChecksTheSessionListsVoicesAndSynthesizes()
    {
        using var client = new WelderiaCloudClient();
        // Login must succeed before the session check, the voice list and synthesis.
        Assert.True(await client.LoginAsync(SpeechServices.User, SpeechServices.Password));
        await client.ValidateSessionAsync();

        var voice = (await client.GetVoicesAsync()).Single(v => v.Id == "English (America)");
        // The voice's Id and Name are the same, and Locale and Language both hold its code.
        Assert.Equal(("English (America)", "en-us", "en-us", "espeak-ng"), (voice.Name, voice.Locale, voice.Language, voice.Engine));

        var audio = await client.SynthesizeAsync(voice, Text, 100, 100);
        // The audio stream comes back rewound to position 0, so callers can read it from the
        // start.
        Assert.True(audio.Length > 10000);
        Assert.Equal(0, audio.Position);
    }

    [Fact]
    public async Task WelderiaRefusesAWrongPasswordAndCallsWithoutLogin()
    {
        using var client = new WelderiaCloudClient();
        // A refused login throws MessageException with the server's message instead of answering
        // false.
        var refused = await Assert.ThrowsAsync<MessageException>(() => client.LoginAsync(SpeechServices.User, "wrong"));
        Assert.Equal("Wrong user name or password.", refused.Message);

        // Without a login, listing voices throws with the server's message, while synthesis
        // answers null.
        var failed = await Assert.ThrowsAsync<HttpResponseStatusException>(() => client.GetVoicesAsync());
        Assert.Contains("Not signed in.", failed.Message);
        Assert.Null(await client.SynthesizeAsync(new VoiceInfo { Id = "English (America)" }, Text, 100, 100));
    }

    [Fact]
    public void WelderiaCleansVoiceNamesAndMapsLanguages()
    {
        using var client = new WelderiaCloudClient();
        // Invokes a private instance method of the client by name, with one string argument.
        string Call(string method, string value) => (string)typeof(WelderiaCloudClient)
            .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, new object[] { value });

        // The markup is stripped, and the ###-delimited run between the words becomes a space.
        Assert.Equal("Zuzana Premium", Call("CleanVoiceName", "<prosody><pitch middle=\"L98\">Zuzana###_pau=\"250\"###Premium</pitch></prosody>"));
        Assert.Equal("Janus", Call("MapLanguage", "Tomas-Premium"));
        Assert.Equal("embedded", Call("MapLanguage", "Alena_Embedded"));
        // A code the client does not map, such as "en-us", passes through unchanged.
        Assert.Equal("en-us", Call("MapLanguage", "en-us"));
    }

    [Fact]
    public async Task CereVoiceAuthenticatesListsVoicesSpeaksAndLogsOut()
    {
        using var client = new CerevoiceClient();
        Assert.True(await client.AuthenticateAsync(SpeechServices.User, SpeechServices.Password));

        var voice = (await client.ListVoicesAsync()).Single(v => v.Name == "English (America)");
        Assert.Equal(("en-us", 1), (voice.Language, voice.Gender));

        var speech = await client.GenerateSpeech(voice, Text);
        var wav = new byte[speech.Length];
        speech.ReadExactly(wav);
        Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
        // Bytes 24 to 27 of a WAV header hold the sample rate, which must equal the voice's rate.
        Assert.Equal(voice.AvailableSampleRates, BitConverter.ToInt32(wav, 24));
        Assert.True(wav.Length > 10000);

        await client.LogoutAsync();
        await Assert.ThrowsAsync<HttpResponseStatusException>(() => client.ListVoicesAsync());
        // The renewal the timer runs signs in again with the stored credentials.
        Assert.True(await client.RequestAccessTokenAsync());
        Assert.NotEmpty(await client.ListVoicesAsync());
    }

    [Fact]
    public async Task CereVoiceRenewsItsTokenAgainAfterARenewalFails()
    {
        using var client = new CerevoiceClient();
        Assert.True(await client.AuthenticateAsync(SpeechServices.User, SpeechServices.Password));
        // A second sign-in with a wrong password is refused; the renewals now run with that password.
        await Assert.ThrowsAsync<MessageException>(() => client.AuthenticateAsync(SpeechServices.User, "wrong"));
        // The renewal timer is private, so it is read through reflection.
        var timer = (System.Timers.Timer)typeof(CerevoiceClient).GetField("_timerTokenCheck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);

        // The timer elapses (it does not restart itself) and runs the renewal, which fails.
        timer.Stop();
        // The handler is called directly with null event args, as the elapsed timer would call it.
        // The loop then polls every 10 ms, for up to 30 seconds, until the handler has started the
        // timer again after the failed renewal.
        typeof(CerevoiceClient).GetMethod("TokenCheckTimerEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, new object[] { timer, null });
        for (var end = DateTime.UtcNow.AddSeconds(30); !timer.Enabled; Thread.Sleep(10))
            Assert.True(DateTime.UtcNow < end, "the renewal timer was not started again");
    }

    [Fact]
    public async Task CereVoiceTakesTheLastOfTheSampleRatesAndRefusesAWrongPassword()
    {
        using var client = new CerevoiceClient();
        Assert.True(await client.AuthenticateAsync(SpeechServices.User, SpeechServices.Password));
        // The stand-in offers [8000, 16000, 22050].
        Assert.All(await client.ListVoicesAsync(), voice => Assert.Equal(22050, voice.AvailableSampleRates));
        await client.LogoutAsync();

        using var refused = new CerevoiceClient();
        var error = await Assert.ThrowsAsync<MessageException>(() => refused.AuthenticateAsync(SpeechServices.User, "wrong"));
        Assert.Equal("Wrong user name or password.", error.Message);
    }

    [Fact]
    public async Task UberduckListsVoicesWithTheirStatsAndSpeaks()
    {
        using var client = new UberduckClient(SpeechServices.ApiKey, SpeechServices.ApiSecret);
        var voices = await client.ListVoicesAsync();

        var liked = voices.Single(v => v.Name == SpeechServices.Liked);
        // TotalVotes is 9 + 1 = 10, and Quality is 9 of 10 as a percentage, 90.
        Assert.Equal((9L, 1L, 10L, 90), (liked.Likes, liked.Dislikes, liked.TotalVotes, liked.Quality));
        // Language names map to locales: english to en-US, spanish to es-ES.
        Assert.Equal(("english", "en-US"), (liked.Language, liked.Locale));
        Assert.Equal("es-ES", voices.First(v => v.Language == "spanish").Locale);

        var audio = await client.GenerateSpeechAsync(liked, Text);
        Assert.True(audio.Length > 10000);
        Assert.Equal(0, audio.Position);
    }

    [Fact]
    public async Task UberduckRankFilterKeepsVoicesWhoseQualityReachesTheRank()
    {
        using var client = new UberduckClient(SpeechServices.ApiKey, SpeechServices.ApiSecret);
        // A voice is kept when its quality reaches the rank. At 85 only the liked voice (90)
        // stays; at 50 both stay, since 1 of 2 votes gives exactly 50. Order makes the comparison
        // ignore order.
        Assert.Equal(new[] { SpeechServices.Liked }, (await client.ListVoicesAsync(85)).Select(v => v.Name));
        Assert.Equal(new[] { SpeechServices.Liked, SpeechServices.Disliked }.Order(), (await client.ListVoicesAsync(50)).Select(v => v.Name).Order());

        // Rank 0 keeps every voice, those without votes at quality 0.
        var all = await client.ListVoicesAsync(0);
        Assert.Equal(EspeakNg.Voices().Count, all.Count);
        // A voice without votes gets TotalVotes 0 and Quality 0.
        Assert.Equal((0L, 0), (all.First(v => v.Name == "Afrikaans").TotalVotes, all.First(v => v.Name == "Afrikaans").Quality));

        using var refused = new UberduckClient(SpeechServices.ApiKey, "wrong");
        // With a wrong secret the voices still list, but generating speech answers null.
        Assert.Null(await refused.GenerateSpeechAsync(all[0], Text));
    }

    [Fact]
    public async Task TtsMonsterListsVoicesAndReturns32KhzPcm()
    {
        var client = new TtsMonsterClient(SpeechServices.ApiKey, SpeechServices.ApiSecret);
        var voice = (await client.GetVoicesAsync()).Single(v => v.GetName() == "English (America)");

        var pcm = (await client.GetAudioAsync(voice, Text)).ToArray();
        // The first four bytes are not RIFF, so no WAV header precedes the samples.
        Assert.NotEqual("RIFF", Encoding.ASCII.GetString(pcm, 0, 4));
        // The samples only: as long as espeak-ng's 22050 Hz samples of the text, resampled to 32 kHz.
        double expected = (EspeakNg.Speak(Text, "en-us").Length - 44) * 32000d / 22050;
        Assert.InRange(pcm.Length, expected * 0.98, expected * 1.02);
    }

    [Fact]
    public async Task TtsMonsterRefusesAWrongKey()
    {
        var client = new TtsMonsterClient("wrong", SpeechServices.ApiSecret);
        // A wrong key is refused already at the voice list, with the service's message in the
        // exception.
        var error = await Assert.ThrowsAsync<HttpResponseStatusException>(() => client.GetVoicesAsync());
        Assert.Contains("Invalid API key", error.Message);
    }

    [Fact]
    public async Task WithoutAResponseTheHelpersAnswerNullAndTheClientsNothing()
    {
        // Nothing listens on port 1.
        var unreachable = new Uri("http://127.0.0.1:1/");
        // Sets the client's private HttpClient to the unreachable address. HttpClient allows
        // changing BaseAddress only before its first request, which these fresh clients have not
        // yet sent.
        T Unreachable<T>(T client, string field)
        {
            ((HttpClient)typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client)).BaseAddress = unreachable;
            return client;
        }

        var http = new HttpClient { BaseAddress = unreachable };
        // The helpers answer null instead of throwing when the connection fails.
        Assert.Null(await http.SendWithHeadersAsync("voices", null, "get"));
        Assert.Null(await http.PostStringAsync("speak", "text", "text/plain"));

        // The clients turn the failure into an empty voice list, false for the token, or null
        // audio.
        Assert.Empty(await Unreachable(new WelderiaCloudClient(), "_client").GetVoicesAsync());
        var cereVoice = Unreachable(new CerevoiceClient(), "_client");
        Assert.False(await cereVoice.RequestAccessTokenAsync());
        Assert.Empty(await cereVoice.ListVoicesAsync());
        var uberduck = Unreachable(new UberduckClient(SpeechServices.ApiKey, SpeechServices.ApiSecret), "_httpClient");
        Assert.Empty(await uberduck.ListVoicesAsync());
        Assert.Null(await uberduck.GenerateSpeechAsync(new VoiceModel(), Text));
        var ttsMonster = Unreachable(new TtsMonsterClient(SpeechServices.ApiKey, SpeechServices.ApiSecret), "_httpClient");
        Assert.Empty(await ttsMonster.GetVoicesAsync());
        Assert.Null(await ttsMonster.GetAudioAsync(new TtsMonsterVoiceData(), Text));
    }
}
