/*
 * Covers voice filtering, state reporting and the worker loop. The engine callbacks OnVoiceStarted
 * and OnVoiceCompleted update the shared state and the speakingSignal gate. RunQueueAsync polls
 * the pending queue and hands items to PlayVoiceAsync. The Select methods mark voices in the
 * shared list as disabled, so the random SSML pick skips them. QueueSpeech is the only place that
 * adds to pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Speaker.Enums;

public partial class VoiceSpeaker
{
    public Task<bool> SetupWelderiaAsync(string apiUser, string apiKey)
    {
        return SetupWelderiaCloudAsync(apiUser, apiKey);
    }

    public Task<bool> SetupCereVoiceAsync(string apiUser, string apiKey)
    {
        return SetupCereVoiceCloudAsync(apiUser, apiKey);
    }

    public Task<bool> LoadUberDuckAsync(string apiKey, string apiSecret, int minimumQuality)
    {
        return AddUberDuckAsync(apiKey, apiSecret, minimumQuality);
    }

    public Task<bool> SetupServiceAsync(string account, string apiKey)
    {
        // Forwards to the Amazon Polly setup, passing account as the access key id.
        return SetupAmazonPollyAsync(account, apiKey);
    }

    private void SetState(State newState)
    {
        state = newState;
        // Handlers run synchronously on the thread that called SetState.
        stateChangedHandler?.Invoke(this, state);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnVoiceStarted(object sender, VoiceType voiceType)
    {
        PrintLine(ConcatStrings(voiceType.ToString(), ""));
        SetState(State.Speaking);
        // Setting speakingSignal makes IsSpeaking true, which Pause and Resume read before they
        // change the state.
        OpenGate(speakingSignal);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnVoiceCompleted(object sender, VoiceType voiceType)
    {
        PrintLine(ConcatStrings(voiceType.ToString(), ""));
        speakingCompletedHandler?.Invoke(this, currentRequest);
        // A Pause requested in the middle of an utterance takes effect here, because Pause left
        // the state as Speaking.
        SetState(IsPaused ? State.Paused : State.Waiting);
        CloseGate(speakingSignal);
    }

    ~VoiceSpeaker()
    {
    }

    private bool IsAnyEngineSpeaking
    {
        get
        {
            return activeEngines.Values.Any(engine => engine.IsPlaybackGateSet());
        }
    }

    private async Task RunQueueAsync(CancellationTokenSource cancelSource)
    {
        while (!cancelSource.IsCancellationRequested)
        {
            // While paused or with nothing queued, the loop sleeps 20 ms per pass and then
            // rechecks cancellation.
            if (pauseSignal.IsSet || !pending.TryDequeue(out SpeechItem item))
            {
                await Task.Delay(20);
                continue;
            }
            try
            {
                // Exceptions from PlayVoiceAsync, such as an unknown provider, are logged so that
                // the loop keeps running.
                await PlayVoiceAsync(item);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Speaker queue error");
            }
        }
    }

    public Task StopAllAsync()
    {
        return StopVoicesAsync();
    }

    public Task ReloadEnginesAsync()
    {
        return RefreshVoicesAsync();
    }

    public List<string> GetVoiceDescriptions()
    {
        return voices.Select(voice => voice.ToString()).ToList();
    }

    public List<VoiceDescriptor> GetVoices()
    {
        return voices.ToList();
    }

    public bool HasVoice(string name)
    {
        return voices.FirstOrDefault(voice => voice.Name == name) != null;
    }

    public void ResetVoices()
    {
        voices.ForEach(voice => voice.IsDisabled = false);
    }

    public bool SelectVoiceByName(string name)
    {
        VoiceDescriptor voice = voices.FirstOrDefault(item => item.Name == name);
        if (voice != null)
        {
            // A match is marked disabled, which keeps it out of SelectAvailableVoice's random
            // pick. Only the first voice with that name is affected.
            voice.IsDisabled = true;
            return true;
        }
        return false;
    }

    public bool SelectVoicesById(string id)
    {
        if (IsBlank(id))
        {
            return false;
        }
        // Every voice whose Detail equals id is disabled, and true is returned even when none
        // match.
        foreach (VoiceDescriptor item in voices.Where(voice => voice.Detail == id))
        {
            item.IsDisabled = true;
        }
        return true;
    }

    public void SelectVoices(List<string> names, List<string> ids = null)
    {
        // Resetting first makes the lists a full replacement: any voice that is not named or
        // matched ends up enabled.
        ResetVoices();
        foreach (string item in names)
        {
            SelectVoiceByName(item);
        }
        if (ids == null)
        {
            return;
        }
        foreach (string id in ids)
        {
            foreach (VoiceDescriptor match in voices.Where(voice => voice.Detail == id))
            {
                match.IsDisabled = true;
            }
        }
    }

    public List<VoiceDescriptor> GetDisabledVoices()
    {
        return voices.Where(voice => voice.IsDisabled).ToList();
    }

    public void QueueSpeech(SpeechItem item)
    {
        // Trimming before the blank check means whitespace-only text is dropped without a Queued
        // event. Null Text would throw in Trim.
        item.Text = TrimText(item.Text);
        if (IsBlank(item.Text))
        {
            return;
        }
        // Queued fires before Enqueue, so handlers see the item before the worker can dequeue it.
        queuedHandler?.Invoke(this, item);
        pending.Enqueue(item);
    }

    private static void PrintLine(string text) => Console.WriteLine(text);

    private static string ConcatStrings(string first, string second) => string.Concat(first, second);

    private static void OpenGate(ManualResetEventSlim gate) => gate.Set();

    private static void CloseGate(ManualResetEventSlim gate) => gate.Reset();

    private static bool IsBlank(string text) => string.IsNullOrWhiteSpace(text);

    private static string TrimText(string text) => text.Trim();
}
