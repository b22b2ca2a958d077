/*
 * Holds the caller-facing queue controls. Speak and GetRandomProfile turn a voice name into a
 * VoiceDescriptor. Pause, Resume and RemoveMatching steer the worker through pauseSignal, and
 * cancellation either stops the playing engines or flags queued items. A set pauseSignal means
 * paused, and RunQueueAsync dequeues nothing while it stays set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Speaker.Enums;
using Speaker.Models;

public partial class VoiceSpeaker
{
    public VoiceProfile GetRandomProfile(double volume = 1d, double speed = 1d)
    {
        VoiceDescriptor voice = FindVoice(string.Empty, true);

        RandomizeParameters(true, voice.Provider, ref volume, ref speed);

        return new VoiceProfile(voice, volume, 1d, speed);
    }

    public void Speak(string text, string voiceName, double volume = 1d, float pitch = 1f, double speed = 1d, Guid? deviceId = null, object userSpeakData = null)
    {
        // The name "SSML", in any case, skips the lookup: it picks a random enabled voice and
        // randomizes volume and speed if they are left at their defaults.
        bool isSsml = string.Equals("SSML", voiceName, StringComparison.OrdinalIgnoreCase);
        VoiceDescriptor voice = FindVoice(voiceName, isSsml);
        if (isSsml)
            RandomizeParameters(isSsml, voice.Provider, ref volume, ref speed);
        text = text.Replace("\"", "");
        text = text.Replace("'", "");
        SpeechItem speechItem = new SpeechItem(text, isSsml, voice, volume, pitch, speed, deviceId, userSpeakData);

        QueueSpeech(speechItem);
    }

    public List<SpeechItem> GetPendingUtterances()
    {
        return pending.ToList();
    }

    public State GetState()
    {
        return state;
    }

    public void ClearPending()
    {
        SpeechItem speechItem;
        // Each TryDequeue call removes one item, and the loop ends once the queue is empty. Items
        // dropped this way raise no Cancelled event.
        do
        {
        } while (pending.TryDequeue(out speechItem));
    }

    public void Pause()
    {
        pauseSignal.Set();
        // While a voice is speaking, the state stays Speaking; OnVoiceCompleted sets Paused when
        // that utterance ends.
        if (!IsSpeaking)
        {
            SetState(State.Paused);
        }
    }

    public void Resume()
    {
        if (!pauseSignal.IsSet) return;
        pauseSignal.Reset();
        if (!IsSpeaking)
        {
            SetState(State.Waiting);
        }
    }

    public void StopAllVoices()
    {
        foreach (KeyValuePair<VoiceType, ISpeechEngine> entry in activeEngines)
        {
            if (entry.Value.IsPlaybackGateSet())
                entry.Value.Stop();
        }
    }

    public bool TryCancelCurrent(Func<SpeechItem, bool> predicate)
    {
        // currentRequest is null until the first item is played, so the predicate must accept
        // null.
        if (predicate(currentRequest))
        {
            StopAllVoices();
            return true;
        }

        return false;
    }

    public StatusFlags RemoveMatching(Func<SpeechItem, bool> predicate)
    {
        StatusFlags result = new StatusFlags();
        bool pausePrior = pauseSignal.IsSet;
        // Pausing stops the worker from dequeuing while items are flagged. Resume below runs only
        // if this call did the pausing.
        if (!pausePrior) Pause();

        foreach (var speechItem in pending)
        {
            if (predicate(speechItem))
            {
                // Flagged items stay in the queue. When the worker dequeues one, PlayVoiceAsync
                // raises Cancelled for it instead of speaking.
                speechItem.IsCancelled = true;
                result.HasCancelledPending = true;
                result.CancelledCount++;
            }
        }

        if (predicate(currentRequest))
        {
            StopAllVoices();
            result.IsCurrentStopped = true;
        }

        if (!pausePrior) Resume();
        return result;
    }

    private VoiceDescriptor FindVoice(string voiceName, bool pickRandom)
    {
        VoiceDescriptor retVoice;
        VoiceNameMatcher matcher = new VoiceNameMatcher();
        matcher.VoiceName = voiceName;
        if (pickRandom)
        {
            retVoice = SelectAvailableVoice();
        }
        else
        {
            // Lookup by exact name ignores IsDisabled. If no voice matches, DetailedException is
            // thrown.
            retVoice = voices.FirstOrDefault(matcher.MatchesVoiceName)
                       ??
                       throw new DetailedException(matcher.VoiceName);
        }

        return retVoice;
    }

    private VoiceDescriptor SelectAvailableVoice()
    {
        return ListExtensions.RandomElement(voices.Where(x => !x.IsDisabled));
    }

    private void RandomizeParameters(bool isSsml, VoiceType voiceType, ref double volume, ref double speed)
    {
        if (isSsml)
        {
            // Only the default value 1 is replaced: volume becomes an integer from -2 to 2 and
            // speed one from -10 to 10. For example, a speed of 1.5 is kept as it is.
            if (volume == 1d)
                volume = random.Next(-2, 3);

            if (speed == 1d)
                speed = random.Next(-10, 11);
        }
    }

    private async void ProcessQueueAsync()
    {
        await RunQueueAsync(cancellationSource);
    }

    private sealed partial class VoiceNameMatcher
    {
        public string VoiceName;

        public bool MatchesVoiceName(VoiceDescriptor voice) => voice.Name == VoiceName;
    }
}
