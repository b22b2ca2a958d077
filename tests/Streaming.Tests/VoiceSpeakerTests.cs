/*
 * Tests VoiceSpeaker with the SAPI5 engine through an audio device that writes the audio it plays
 * as .wav files into a temporary folder named by AUDIO_OUTPUT_DIR. AudioDevice lists the files a
 * test has added and waits until playback is under way. SpeakerEvents records the speaker's events
 * as text and lets a test block until enough events of one kind have arrived. Each test gets a new
 * speaker with SAPI5 initialized and the first en-US voice chosen, and DisposeAsync stops it with
 * StopAllAsync. Several tests compare exact event sequences, so any change in which events the
 * speaker raises, or in their order, fails here.
 */
using Speaker.Enums;
using Speaker.Models;
using Xunit;

// The audio device stand-in writes what it plays to the folder AUDIO_OUTPUT_DIR names, a process-wide setting:
// the speech tests share one folder and run one at a time, so each test's new files are its own.
[CollectionDefinition("Speech", DisableParallelization = true)]
public class SpeechCollection
{
}

public static class AudioDevice
{
    /// <summary>
    /// The folder name is unique per process. The first Files call, made from a test instance's
    /// before field, sets the variable before any speaker exists.
    /// </summary>
    private static readonly Lazy<string> folder = new Lazy<string>(() =>
    {
        string path = Path.Combine(Path.GetTempPath(), "speech-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("AUDIO_OUTPUT_DIR", path);
        return path;
    });

    /// <summary>
    /// Until the device has played something, the folder may not exist; an empty array stands for
    /// "no files yet".
    /// </summary>
    public static string[] Files() => Directory.Exists(folder.Value) ? Directory.GetFiles(folder.Value, "*.wav") : new string[0];

    // Files written since `before`, oldest first.
    public static List<FileInfo> NewFiles(string[] before) =>
        Files().Except(before).Select(f => new FileInfo(f)).OrderBy(f => f.LastWriteTimeUtc).ToList();

    // Waits until the device plays a new file: it has grown after its first write of audio (a file's header is
    // under 100 bytes). The player opens its playback gate as it starts playing, so a stop now reaches it.
    public static void WaitForPlayback(string[] before)
    {
        // first holds the total size seen until that total passes 100 bytes, then the loop waits
        // for any larger total. For example, polls reading 0, 44, 4140 and 8236 set first to 0, 44
        // and 4140 in turn, and the fourth poll returns.
        long first = 0;
        for (DateTime end = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(10))
        {
            long length = NewFiles(before).Sum(f => f.Length);
            if (first > 100 && length > first)
                return;
            if (first <= 100)
                first = length;
            // After 30 seconds without growth, the test fails with this message.
            Assert.True(DateTime.UtcNow < end, "no audio reached the device");
        }
    }
}

// Records the speaker's events in the order they come.
public sealed class SpeakerEvents
{
    /// <summary>
    /// The list is guarded by locking on itself, and it also serves as the monitor that WaitFor
    /// waits on and Add pulses.
    /// </summary>
    private readonly List<string> events = new List<string>();

    public SpeakerEvents(VoiceSpeaker speaker)
    {
        speaker.Queued += (s, item) => Add("Queued " + item.Text);
        speaker.StateChanged += (s, state) => Add("State " + state);
        speaker.SpeakingCompleted += (s, item) => Add("SpeakingCompleted " + item.Text);
        speaker.Completed += (s, item) => Add("Completed " + item.Text);
        speaker.Failed += (s, item) => Add("Failed " + item.Text + ": " + item.ErrorMessage);
        speaker.Cancelled += (s, item) => Add("Cancelled " + item.Text);
    }

    public List<string> All
    {
        // The copy is taken under the lock so callers never enumerate the list while a handler
        // adds to it.
        get { lock (events) return events.ToList(); }
    }

    private void Add(string e)
    {
        lock (events)
        {
            events.Add(e);
            // PulseAll wakes any WaitFor blocked on the list so it can recount.
            Monitor.PulseAll(events);
        }
    }

    public List<string> WaitFor(string prefix, int count = 1)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(30);
        lock (events)
        {
            // Matching is by prefix, so "Completed" counts "Completed hello" too. Monitor.Wait
            // releases the lock for at most the time left, and the loop recounts after every pulse
            // or timeout.
            while (events.Count(e => e.StartsWith(prefix)) < count)
            {
                TimeSpan left = end - DateTime.UtcNow;
                Assert.True(left > TimeSpan.Zero, "no event " + prefix + " in: " + string.Join(" | ", events));
                Monitor.Wait(events, left);
            }
            return events.ToList();
        }
    }
}

[Collection("Speech")]
public class VoiceSpeakerTests : IAsyncLifetime
{
    /// <summary>
    /// before is captured when the instance is built, before its speaker plays. Tests in the
    /// collection run one at a time, so later new files belong to this test.
    /// </summary>
    private readonly string[] before = AudioDevice.Files();
    private VoiceSpeaker speaker;
    private SpeakerEvents events;
    private string voice;

    public async Task InitializeAsync()
    {
        speaker = new VoiceSpeaker();
        events = new SpeakerEvents(speaker);
        // Initialization must report success, and at least one voice with Detail "en-US" must
        // exist, or First throws.
        Assert.True(await speaker.InitializeEngineAsync(VoiceType.SAPI5));
        voice = speaker.GetVoices().First(v => v.Detail == "en-US").Name;
    }

    /// <summary>
    /// Stopping the worker here keeps one test's speaker from playing into the next test's files.
    /// </summary>
    public Task DisposeAsync() => speaker.StopAllAsync();

    // speed reaches the SAPI engine as its rate: 10 is the fastest, which keeps the tests short.
    private void Say(string text, double volume = 1d) => speaker.Speak(text, voice, volume, 1f, 10d);

    [Fact]
    public async Task SystemVoicesRegisterAndSpeakThroughTheAudioDevice()
    {
        var voices = speaker.GetVoices();
        Assert.NotEmpty(voices);
        Assert.All(voices, v => Assert.Equal(VoiceType.SAPI5, v.Provider));
        Assert.Equal(new[] { VoiceType.SAPI5 }, speaker.VoiceTypes);
        // Initializing the same engine twice throws InvalidVoiceException, and the Google engine
        // is rejected with ArgumentOutOfRangeException.
        await Assert.ThrowsAsync<InvalidVoiceException>(() => speaker.InitializeEngineAsync(VoiceType.SAPI5));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => speaker.InitializeEngineAsync(VoiceType.Google));

        Say("hello");

        // SpeakingCompleted comes while the state is still Speaking, and Completed only after the
        // state is back to Waiting.
        Assert.Equal(new[] { "Queued hello", "State Speaking", "SpeakingCompleted hello", "State Waiting", "Completed hello" },
            events.WaitFor("Completed"));
        Assert.Equal(State.Waiting, speaker.GetState());
        var file = Assert.Single(AudioDevice.NewFiles(before));
        // Exactly one file is added, and it is larger than 10000 bytes.
        Assert.True(file.Length > 10000, "audio file of " + file.Length + " bytes");
    }

    [Fact]
    public void QueuePlaysItemsOneAfterAnotherWithAudioThatGrowsWithTheText()
    {
        Say("one");
        Say("one two three four five six seven eight nine ten");

        var all = events.WaitFor("Completed", 2);
        // The first item's Completed comes before the last State Speaking, so the second item
        // starts only after the first has finished. The longer text yields the larger file.
        Assert.True(all.IndexOf("Completed one") < all.LastIndexOf("State Speaking"), string.Join(" | ", all));
        var files = AudioDevice.NewFiles(before);
        Assert.Equal(2, files.Count);
        Assert.True(files[1].Length > files[0].Length);
    }

    [Fact]
    public void TheSsmlCarriesMarkupCharactersAsTextAndAVolumeBeyondTheVoiceGroups()
    {
        var completed = new TaskCompletionSource<SpeechItem>();
        speaker.Completed += (s, item) => completed.TrySetResult(item);
        // volume reaches the SAPI engine as the index of its voice group, which has five entries.
        Say("Tom & Jerry <3", volume: 5d);

        SpeechItem done = completed.Task.WaitAsync(TimeSpan.FromSeconds(30)).Result;
        // Label must parse as XML whose text still reads "Tom & Jerry <3", so the markup
        // characters were escaped. A volume of 5, past the last index of a five-entry group, still
        // lets the item complete.
        Assert.Contains("Tom & Jerry <3", System.Xml.Linq.XElement.Parse(done.Label).Value);
    }

    [Fact]
    public void BlankTextIsNotQueuedAndAnUnknownVoiceThrows()
    {
        // Whitespace-only text is silently ignored, while an unknown voice throws
        // DetailedException.
        speaker.Speak("   ", voice);
        Assert.Throws<DetailedException>(() => speaker.Speak("hi", "no such voice"));

        // The pause gives the worker time to raise any event it would raise, before checking that
        // none came.
        Thread.Sleep(200);
        Assert.Empty(events.All);
        Assert.Empty(speaker.GetPendingUtterances());
    }

    [Fact]
    public void PauseHoldsTheQueueUntilResumeAndClearPendingDropsIt()
    {
        // While paused, items queue in order but are not spoken, and ClearPending empties the
        // queue.
        speaker.Pause();
        Assert.Equal(State.Paused, speaker.GetState());
        Say("held");
        Say("dropped");
        Thread.Sleep(200);
        Assert.Equal(new[] { "held", "dropped" }, speaker.GetPendingUtterances().Select(i => i.Text));

        speaker.ClearPending();
        Assert.Empty(speaker.GetPendingUtterances());
        Say("held");
        speaker.Resume();
        Assert.Equal(State.Waiting, speaker.GetState());

        var all = events.WaitFor("Completed");
        // On Resume the state becomes Waiting and then Speaking for the re-queued item. The
        // cleared item never completes.
        Assert.Equal(new[] { "State Paused", "Queued held", "Queued dropped", "Queued held", "State Waiting", "State Speaking" }, all.Take(6));
        Assert.DoesNotContain("Completed dropped", events.All);
    }

    [Fact]
    public void PauseWhileSpeakingTakesEffectWhenPlaybackEnds()
    {
        string first = "the first line, which the audio device plays for a while";
        Say(first);
        Say("second");
        // The pause is requested only once audio is flowing, so the first item is mid-playback.
        AudioDevice.WaitForPlayback(before);
        speaker.Pause();
        Assert.Equal(State.Speaking, speaker.GetState());

        var all = events.WaitFor("Completed " + first);
        // Skip(2) passes the two Queued events. Pause takes effect only after SpeakingCompleted,
        // and the second item stays pending until Resume.
        Assert.Equal(new[] { "State Speaking", "SpeakingCompleted " + first, "State Paused", "Completed " + first }, all.Skip(2));
        Thread.Sleep(200);
        Assert.Equal(State.Paused, speaker.GetState());
        Assert.Single(speaker.GetPendingUtterances());

        speaker.Resume();
        events.WaitFor("Completed second");
    }

    [Fact]
    public void RemoveMatchingCancelsAQueuedItemWhenItsTurnComes()
    {
        speaker.Pause();
        Say("drop me");
        Say("keep me");
        // While paused, RemoveMatching marks the queued item; the result counts one cancelled
        // pending item and stops nothing current. The item's Cancelled event comes after Resume,
        // and it never completes.
        var result = speaker.RemoveMatching(item => item?.Text == "drop me");
        Assert.True(result.HasCancelledPending);
        Assert.Equal(1, result.CancelledCount);
        Assert.False(result.IsCurrentStopped);
        speaker.Resume();

        var all = events.WaitFor("Completed keep me");
        Assert.Contains("Cancelled drop me", all);
        Assert.DoesNotContain("Completed drop me", all);
    }

    [Fact]
    public void TryCancelCurrentStopsThePlaybackOfTheMatchingItem()
    {
        var completed = new TaskCompletionSource<SpeechItem>();
        speaker.Completed += (s, item) => completed.TrySetResult(item);
        string text = "a long line that would take the audio device a good while to play to its very end";
        speaker.Speak(text, voice);
        AudioDevice.WaitForPlayback(before);
        // A predicate that matches nothing stops nothing. TryCancelCurrent returns false for it
        // and true only for the item that is playing.
        Assert.False(speaker.RemoveMatching(item => item.Text == "other").IsCurrentStopped);
        Assert.Equal(State.Speaking, speaker.GetState());
        Assert.False(speaker.TryCancelCurrent(item => item.Text == "other"));
        Assert.True(speaker.TryCancelCurrent(item => item.Text == text));

        SpeechItem done = completed.Task.WaitAsync(TimeSpan.FromSeconds(30)).Result;
        using var played = new NAudio.Wave.WaveFileReader(Assert.Single(AudioDevice.NewFiles(before)).FullName);
        // Full length in seconds is bytes over average bytes per second; for example, 441000 bytes
        // at 44100 bytes per second is 10 s. The recorded file must be under half of that.
        double whole = (double)done.AudioData.Length / done.AudioFormat.AverageBytesPerSecond;
        Assert.True(played.TotalTime.TotalSeconds < whole / 2, $"played {played.TotalTime} of {whole}s");
    }

    [Fact]
    public async Task StopAllAsyncEndsTheWorker()
    {
        // After StopAllAsync, Speak still queues and raises Queued, but nothing is played, so the
        // item stays pending.
        await speaker.StopAllAsync();
        Say("too late");
        Thread.Sleep(300);
        Assert.Equal(new[] { "Queued too late" }, events.All);
        Assert.Single(speaker.GetPendingUtterances());
    }

    [Fact]
    public async Task RemoveVoiceAsyncDropsTheEngineAndItsVoices()
    {
        // Removing the engine removes its voices and its entry in VoiceTypes. Removing it a second
        // time throws ArgumentException.
        await speaker.RemoveVoiceAsync(VoiceType.SAPI5);
        Assert.Empty(speaker.GetVoices());
        Assert.Empty(speaker.VoiceTypes);
        await Assert.ThrowsAsync<ArgumentException>(() => speaker.RemoveVoiceAsync(VoiceType.SAPI5));
    }

    [Fact]
    public void VoicesAreChosenByNameAndByDetail()
    {
        var voices = speaker.GetVoices();
        Assert.True(speaker.HasVoice(voice));
        Assert.False(speaker.HasVoice("no such voice"));
        Assert.Equal(voices.Count, speaker.GetVoiceDescriptions().Count);
        Assert.Contains(speaker.GetVoiceDescriptions(), d => d.StartsWith(voice));

        // SelectVoiceByName adds the voice to the disabled list and returns false for an unknown
        // name.
        Assert.True(speaker.SelectVoiceByName(voice));
        Assert.False(speaker.SelectVoiceByName("no such voice"));
        Assert.Equal(new[] { voice }, speaker.GetDisabledVoices().Select(v => v.Name));

        // SelectVoicesById matches on Detail and returns false for blank input. SelectVoices then
        // replaces the list: de-DE takes the place of en-GB.
        Assert.False(speaker.SelectVoicesById(" "));
        Assert.True(speaker.SelectVoicesById("en-GB"));
        Assert.Equal(voices.Where(v => v.Name == voice || v.Detail == "en-GB"), speaker.GetDisabledVoices());

        speaker.SelectVoices(new List<string> { voice }, new List<string> { "de-DE" });
        Assert.Equal(voices.Where(v => v.Name == voice || v.Detail == "de-DE"), speaker.GetDisabledVoices());

        // ResetVoices clears every disabled voice.
        speaker.ResetVoices();
        Assert.Empty(speaker.GetDisabledVoices());
    }

    [Fact]
    public void TheRandomVoiceIsOneThatIsNotDisabled()
    {
        // Every voice but the chosen one is disabled, so the only random pick left is that voice.
        var names = speaker.GetVoices().Select(v => v.Name).Where(n => n != voice).ToList();
        speaker.SelectVoices(names);

        Assert.Equal(voice, speaker.GetRandomProfile().VoiceName);
        speaker.Pause();
        // Passing "SSML" as the voice name takes a random profile; the item is SSML, with a Rate
        // between -2 and 2.
        speaker.Speak("random", "SSML");
        var item = Assert.Single(speaker.GetPendingUtterances());
        Assert.Equal(voice, item.VoiceName);
        Assert.True(item.IsSsml);
        Assert.InRange(item.Rate, -2d, 2d);
        // A volume and speed of the caller's own are kept (the item holds them as Rate and Pitch).
        speaker.Speak("chosen", "SSML", 0.5, 1f, 3d);
        Assert.Equal((0.5, 3d), speaker.GetPendingUtterances().Select(i => (i.Rate, i.Pitch)).Last());

        // Disabling the last remaining voice leaves nothing to pick, so GetRandomProfile throws
        // ArgumentException.
        speaker.SelectVoiceByName(voice);
        Assert.Throws<ArgumentException>(() => speaker.GetRandomProfile());
    }

    [Fact]
    public void LastWordMarksStarredWordsAndTrims()
    {
        // Outer spaces are trimmed, and a word starting with '*' is wrapped in backslashes: "
        // *wave hello " becomes "\wave\ hello". null gives an empty string.
        Assert.Equal("\\wave\\ hello", TextExtensions.LastWord("  *wave hello "));
        Assert.Equal(string.Empty, TextExtensions.LastWord(null));
    }
}
