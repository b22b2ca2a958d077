using Amazon.Polly;
using Google.Cloud.TextToSpeech.V1;
using NAudio.Wave;
using Speaker.Enums;
using Speaker.Models;
using Xunit;

// Each cloud engine through VoiceSpeaker: the SDK engines on their stand-ins, the HTTP engines on the one stand-in
// server of the test process (SpeechServices.Server); the audio goes to the audio device stand-in.
[Collection("Speech")]
public class CloudEngineTests : IAsyncLifetime
{
    private const string Line = "hi there";
    /// <summary>
    /// These are the device's files from before the test, so the one file this test's speech writes
    /// can be picked out.
    /// </summary>
    private readonly string[] before = AudioDevice.Files();
    private readonly VoiceSpeaker speaker = new VoiceSpeaker();
    private readonly SpeakerEvents events;
    /// <summary>
    /// Holds the last item that Completed reported; SpeakThrough reads its AudioFormat and its
    /// Label.
    /// </summary>
    private SpeechItem done;

    public CloudEngineTests()
    {
        _ = SpeechServices.Server;
        speaker.Completed += (s, item) => done = item;
        events = new SpeakerEvents(speaker);
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public Task DisposeAsync() => speaker.StopAllAsync();

    /// <summary>
    /// Voices with "neural" in their name are passed over, and the first remaining American English
    /// voice is used.
    /// </summary>
    private string EnglishVoice() =>
        speaker.GetVoices().First(v => v.Name.Contains("English (America)") && !v.Name.Contains("neural")).Name;

    // Registers the engine (a second registration throws), lists its voices and speaks one line through the queue;
    // the line's audio reaches the audio device. volume 1 and speed 0 keep the request free of prosody.
    // stopEarly: the request carries hidden strings that espeak-ng reads out at length; the playback is stopped
    // once the device has had some of it.
    private async Task<string> SpeakThrough(VoiceType engine, Func<Task<bool>> register, bool stopEarly = false)
    {
        // The first registration must succeed; the second must throw InvalidVoiceException instead
        // of adding the engine twice.
        Assert.True(await register());
        await Assert.ThrowsAsync<InvalidVoiceException>(register);
        // No other engine is registered, so every listed voice must come from this one.
        Assert.Equal(new[] { engine }, speaker.VoiceTypes);
        Assert.All(speaker.GetVoices(), v => Assert.Equal(engine, v.Provider));

        speaker.Speak(Line, EnglishVoice(), 1d, 1f, 0d);
        if (stopEarly)
        {
            // The cancel comes only after playback has reached the device, so the file checked
            // below exists and holds some audio.
            AudioDevice.WaitForPlayback(before);
            Assert.True(speaker.TryCancelCurrent(item => item.Text == Line));
        }

        // The expected events are the same whether the line ends or is cancelled: a cancelled line
        // still reports SpeakingCompleted and Completed.
        Assert.Equal(new[] { "Queued " + Line, "State Speaking", "SpeakingCompleted " + Line, "State Waiting", "Completed " + Line },
            events.WaitFor("Completed"));
        // Exactly one new file must appear. Its sample rate must match the item's format, and more
        // than 0.3 seconds must have played even after an early stop.
        using var played = new WaveFileReader(Assert.Single(AudioDevice.NewFiles(before)).FullName);
        Assert.Equal(done.AudioFormat.SampleRate, played.WaveFormat.SampleRate);
        Assert.True(played.TotalTime > TimeSpan.FromSeconds(0.3), "played " + played.TotalTime);
        return done.Label;
    }

    [Fact]
    public async Task AmazonPollySpeaks()
    {
        string ssml = await SpeakThrough(VoiceType.AmazonPolly, () => speaker.SetupAmazonAsync("key", "secret"));
        // With volume 1 and speed 0 no prosody element is added, so only the speak element wraps
        // the text.
        Assert.Equal("<speak>" + Line + "</speak>", ssml);
        Assert.Equal(ssml, AmazonPollyClient.LastSsml);
    }

    [Fact]
    public async Task GoogleSpeaks()
    {
        string ssml = await SpeakThrough(VoiceType.Google, () => speaker.StartGoogleAsync("key.json"));
        Assert.Equal("<speak>" + Line + "</speak>", ssml);
        Assert.Equal(ssml, TextToSpeechClient.LastSsml);
    }

    [Fact]
    public async Task AzureSpeaks()
    {
        string ssml = await SpeakThrough(VoiceType.MicrosoftAzure, () => speaker.StartAzureAsync("key", "region"), true);
        Assert.Contains(Line, ssml);
        Assert.Equal(ssml, Microsoft.CognitiveServices.Speech.SpeechSynthesizer.LastSsml);
    }

    [Fact]
    public async Task WatsonSpeaks()
    {
        string ssml = await SpeakThrough(VoiceType.Watson, () => speaker.AddWatsonAsync("key"));
        // Watson's request wraps the text in its own opening and closing markers instead of a
        // speak element.
        Assert.Equal("SPEAK_OPEN" + Line + "SPEAK_CLOSE", ssml);
        Assert.Equal(ssml, IBM.Watson.TextToSpeech.v1.TextToSpeechService.LastSsml);
    }

    [Fact]
    public async Task WelderiaSpeaks()
    {
        await SpeakThrough(VoiceType.WelderiaCloud, () => speaker.SetupWelderiaAsync(SpeechServices.User, SpeechServices.Password));
        Assert.Contains(Line, SpeechServices.Server.LastBodies["/welderia/SYNTHESIZE_PATH"]);
    }

    [Fact]
    public async Task CereVoiceSpeaksAndLogsOutAtShutdown()
    {
        string ssml = await SpeakThrough(VoiceType.CereVoiceCloud, () => speaker.SetupCereVoiceAsync(SpeechServices.User, SpeechServices.Password), true);
        Assert.Contains(Line, ssml);
        Assert.Equal(ssml, SpeechServices.Server.LastBodies["/cerevoice/speech"]);

        // Stopping the voices logs CereVoice out, so a reload afterwards is refused and fails with
        // HttpResponseStatusException.
        await speaker.StopVoicesAsync();
        await Assert.ThrowsAsync<HttpResponseStatusException>(() => speaker.ReloadEnginesAsync());
    }

    [Fact]
    public async Task UberduckSpeaksWithTheVoicesOfItsRank()
    {
        await SpeakThrough(VoiceType.UberDuck, () => speaker.LoadUberDuckAsync(SpeechServices.ApiKey, SpeechServices.ApiSecret, 85));
        // At rank 85 only the liked voice remains: 9 likes of 10 votes give 90, while the other
        // voice's 1 of 2 gives 50.
        Assert.Single(speaker.GetVoices());
        Assert.Contains(Line, SpeechServices.Server.LastBodies["/uberduck/speak"]);
    }

    [Fact]
    public async Task TtsMonsterSpeaks()
    {
        await SpeakThrough(VoiceType.TtsMonster, () => speaker.StartTtsMonsterAsync(SpeechServices.ApiKey));
        Assert.Contains(Line, SpeechServices.Server.LastBodies["/ttsmonster/generate"]);
    }

    [Fact]
    public async Task ARefusingServiceLeavesItsEngineOut()
    {
        // An empty key or a wrong password makes each setup answer false instead of throwing, and
        // no engine is registered.
        Assert.False(await speaker.SetupAmazonAsync("", "secret"));
        Assert.False(await speaker.StartGoogleAsync(""));
        Assert.False(await speaker.StartAzureAsync("", "region"));
        Assert.False(await speaker.AddWatsonAsync(""));
        Assert.False(await speaker.SetupWelderiaAsync(SpeechServices.User, "wrong"));
        Assert.False(await speaker.SetupCereVoiceAsync(SpeechServices.User, "wrong"));
        Assert.False(await speaker.StartTtsMonsterAsync("wrong"));

        Assert.Empty(speaker.VoiceTypes);
        Assert.Empty(speaker.GetVoices());
    }

    [Fact]
    public async Task AnEngineErrorFailsTheItemWithItsTextAndTheQueueGoesOn()
    {
        // A wrong secret still lists Uberduck's voices (the list is public), but its speech is refused.
        Assert.True(await speaker.LoadUberDuckAsync(SpeechServices.ApiKey, "wrong", 85));
        Assert.True(await speaker.InitializeEngineAsync(VoiceType.SAPI5));
        speaker.Speak("broken", speaker.GetVoices().First(v => v.Provider == VoiceType.UberDuck).Name);
        speaker.Speak("after", speaker.GetVoices().First(v => v.Provider == VoiceType.SAPI5).Name);

        var all = events.WaitFor("Completed");
        // The Failed entry carries the item's text followed by a non-empty message.
        var failed = Assert.Single(all, e => e.StartsWith("Failed broken: "));
        Assert.True(failed.Length > "Failed broken: ".Length);
        // The failure sets the state to Error, yet the later line still plays, and its Completed
        // is the last event.
        Assert.Contains("State Error", all);
        Assert.Equal("Completed after", all.Last());
    }

    // Speaks text (Line unless given) with the engine's English voice at the given volume and speed (the engines
    // read them as rate and pitch) and answers the request the stand-in received.
    private string RequestFor(Func<string> request, double volume, double speed, string text = Line)
    {
        // Events accumulate over a test, so the Completed events seen so far are counted and the
        // wait is for one more.
        int count = events.All.Count(e => e.StartsWith("Completed"));
        speaker.Speak(text, EnglishVoice(), volume, 1f, speed);
        events.WaitFor("Completed", count + 1);
        return request();
    }

    [Fact]
    public async Task ProsodyIsClampedToEachEnginesLimits()
    {
        Assert.True(await speaker.SetupAmazonAsync("key", "secret"));
        // At 100 and 100, one value reaches the request as 100 and the other as 50. At -100 and
        // -100 they arrive as -100 and -50.
        Assert.Equal("<speak><prosody pitch100pitch volume50volume>" + Line + "</prosody></speak>", RequestFor(() => AmazonPollyClient.LastSsml, 100, 100));
        Assert.Equal("<speak><prosody pitch-100pitch volume-50volume>" + Line + "</prosody></speak>", RequestFor(() => AmazonPollyClient.LastSsml, -100, -100));
        // Removing the engine leaves the next engine's voices as the only ones EnglishVoice can
        // pick.
        await speaker.RemoveVoiceAsync(VoiceType.AmazonPolly);

        // Google's prosody strings are hidden (empty): its rate and pitch stand side by side.
        Assert.True(await speaker.StartGoogleAsync("key.json"));
        // For the same inputs Google receives 200 and 100, and -200 and -100.
        Assert.Equal("<speak>200100" + Line + "</speak>", RequestFor(() => TextToSpeechClient.LastSsml, 100, 100));
        Assert.Equal("<speak>-200-100" + Line + "</speak>", RequestFor(() => TextToSpeechClient.LastSsml, -100, -100));
        await speaker.RemoveVoiceAsync(VoiceType.Google);

        // Welderia sends its pauses (from pitch and rate) as numbers.
        Assert.True(await speaker.SetupWelderiaAsync(SpeechServices.User, SpeechServices.Password));
        Func<string> welderia = () =>
        {
            var body = Newtonsoft.Json.Linq.JObject.Parse(SpeechServices.Server.LastBodies["/welderia/SYNTHESIZE_PATH"]);
            return body["SPEED_KEY"] + " " + body["VOLUME_KEY"];
        };
        // Welderia's numbers are not symmetric: 100 and 100 give 300 and 150, while -100 and -100
        // give 30 and 50.
        Assert.Equal("300 150", RequestFor(welderia, 100, 100));
        Assert.Equal("30 50", RequestFor(welderia, -100, -100));
    }

    [Fact]
    public async Task MarkupCharactersInTheTextAreEscapedInTheSsml()
    {
        Assert.True(await speaker.SetupAmazonAsync("key", "secret"));
        // The & and < in the text become &amp; and &lt;, so the SSML stays well-formed.
        Assert.Equal("<speak>Tom &amp; Jerry &lt;3</speak>", RequestFor(() => AmazonPollyClient.LastSsml, 1, 0, "Tom & Jerry <3"));
        await speaker.RemoveVoiceAsync(VoiceType.AmazonPolly);

        Assert.True(await speaker.AddWatsonAsync("key"));
        Assert.Equal("SPEAK_OPENTom &amp; Jerry &lt;3SPEAK_CLOSE", RequestFor(() => IBM.Watson.TextToSpeech.v1.TextToSpeechService.LastSsml, 1, 0, "Tom & Jerry <3"));
    }
}
