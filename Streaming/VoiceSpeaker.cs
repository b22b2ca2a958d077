/*
 * Core state of the speech queue: the shared voice list, the pending queue, the engine map, the
 * pause and speaking gates, and the event fields. The constructor creates all of these and starts
 * the worker before any engine exists, so the loop idles until items are queued. The public events
 * use custom accessors that update their fields with a compare-and-swap loop instead of a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Serilog;

using Speaker.Enums;

public partial class VoiceSpeaker
{
    private readonly Random random;
    private readonly List<VoiceDescriptor> voices;
    /// <summary>
    /// ConcurrentQueue lets callers enqueue, and RemoveMatching enumerate, while the worker loop
    /// dequeues.
    /// </summary>
    private readonly ConcurrentQueue<SpeechItem> pending;
    private readonly Thread worker;
    private readonly CancellationTokenSource cancellationSource;
    /// <summary>
    /// The last item handed to PlayVoiceAsync. It is null until then and keeps its value after
    /// playback ends.
    /// </summary>
    private SpeechItem currentRequest;
    private State state;
    private readonly ManualResetEventSlim pauseSignal;
    /// <summary>
    /// Set by OnVoiceStarted and reset by OnVoiceCompleted; it backs IsSpeaking.
    /// </summary>
    private readonly ManualResetEventSlim speakingSignal;

    private EventHandler<SpeechItem> queuedHandler;
    private EventHandler<SpeechItem> speakingCompletedHandler;
    private EventHandler<SpeechItem> completedHandler;
    private EventHandler<SpeechItem> cancelledHandler;
    private EventHandler<SpeechItem> failedHandler;
    private EventHandler<State> stateChangedHandler;

    public event EventHandler<SpeechItem> Queued
    {
        add { Subscribe(ref queuedHandler, value); }
        remove { Unsubscribe(ref queuedHandler, value); }
    }

    public event EventHandler<SpeechItem> SpeakingCompleted
    {
        add { Subscribe(ref speakingCompletedHandler, value); }
        remove { Unsubscribe(ref speakingCompletedHandler, value); }
    }

    public event EventHandler<SpeechItem> Completed
    {
        add { Subscribe(ref completedHandler, value); }
        remove { Unsubscribe(ref completedHandler, value); }
    }

    public event EventHandler<SpeechItem> Cancelled
    {
        add { Subscribe(ref cancelledHandler, value); }
        remove { Unsubscribe(ref cancelledHandler, value); }
    }

    public event EventHandler<SpeechItem> Failed
    {
        add { Subscribe(ref failedHandler, value); }
        remove { Unsubscribe(ref failedHandler, value); }
    }

    public event EventHandler<State> StateChanged
    {
        add { Subscribe(ref stateChangedHandler, value); }
        remove { Unsubscribe(ref stateChangedHandler, value); }
    }

    public bool IsPaused => pauseSignal.IsSet;
    public bool IsSpeaking => speakingSignal.IsSet;

    public List<VoiceType> VoiceTypes => activeEngines.Keys.ToList();
    /// <summary>
    /// Holds at most one engine per VoiceType; the setup methods throw InvalidVoiceException for a
    /// second one.
    /// </summary>
    private readonly Dictionary<VoiceType, ISpeechEngine> activeEngines = new Dictionary<VoiceType, ISpeechEngine>();

    public VoiceSpeaker()
    {
        // The seed is the current millisecond, 0 to 999, so only 1000 distinct random sequences
        // are possible.
        random = new Random(DateTime.Now.Millisecond);
        voices = new List<VoiceDescriptor>();
        pending = new ConcurrentQueue<SpeechItem>();
        pauseSignal = new ManualResetEventSlim(false);
        speakingSignal = new ManualResetEventSlim(false);
        cancellationSource = new CancellationTokenSource();
        // The thread runs ProcessQueueAsync only until RunQueueAsync first awaits an incomplete
        // task. After that, the loop continues on thread-pool continuations.
        worker = new Thread(ProcessQueueAsync);
        worker.Start();
    }

    private static void Subscribe<T>(ref EventHandler<T> field, EventHandler<T> value)
    {
        // Takes a snapshot, combines it with value, and publishes the result only if the field
        // still holds the snapshot. Otherwise it retries from the value CompareExchange returned,
        // so concurrent subscribers never block and only retry.
        EventHandler<T> current = field;
        EventHandler<T> observed;
        do
        {
            observed = current;
            var combined = (EventHandler<T>)Delegate.Combine(observed, value);
            current = Interlocked.CompareExchange(ref field, combined, observed);
        }
        while (current != observed);
    }

    private static void Unsubscribe<T>(ref EventHandler<T> field, EventHandler<T> value)
    {
        EventHandler<T> current = field;
        EventHandler<T> observed;
        do
        {
            observed = current;
            // Delegate.Remove drops the last occurrence of value; removing a handler that is
            // absent leaves the list unchanged.
            var remaining = (EventHandler<T>)Delegate.Remove(observed, value);
            current = Interlocked.CompareExchange(ref field, remaining, observed);
        }
        while (current != observed);
    }

    public async Task<bool> SetupAmazonAsync(string accessKeyId, string secretAccessKey)
    {
        // These public wrappers forward to the setup methods and return their success flag.
        return await SetupAmazonPollyAsync(accessKeyId, secretAccessKey);
    }

    public async Task<bool> StartGoogleAsync(string apiKey)
    {
        return await StartGoogleEngineAsync(apiKey);
    }

    public async Task<bool> StartTtsMonsterAsync(string apiKey)
    {
        return await AddTtsMonsterAsync(apiKey, null);
    }

    public async Task<bool> StartAzureAsync(string credential, string endpoint)
    {
        return await StartAzureEngineAsync(credential, endpoint);
    }
}
