/*
 * Holds the state and event wiring for a Twitch PubSub websocket client built on WebSocketSharp.
 * The endpoint comes from an environment variable when it is set, and the constant otherwise.
 * Private fields cover the socket, a cancellation source, a queued-message channel, counters and
 * timestamps, plus one delegate field per event. Each public event shown here uses custom add and
 * remove accessors that update its delegate field through a lock-free compare-and-swap loop, so
 * subscribers added at the same time on different threads are all kept.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Twitch.PubSub.Responses;
using TwitchLib.PubSub.Models.Responses;
using WS = WebSocketSharp;

public partial class WebSocketClient
{
    #region Variables
    private const string PubSubEndpoint = "wss://pubsub-edge.twitch.tv:443";
    /// <summary>
    /// Read once when the instance is constructed; if the variable is unset, GetEnvironmentVariable
    /// returns null and the constant endpoint is used instead.
    /// </summary>
    private readonly string websocketUri = Environment.GetEnvironmentVariable("TWITCH_PUBSUB_URL") ?? PubSubEndpoint;

    /// <summary>
    /// Backing field for IsListening, whose setter is protected, so outside code can only read it.
    /// </summary>
    private bool isListening;
    private int reconnectAttempts;
    private EventHandler<object?>? messageReceived;
    private EventHandler<object?>? messageSent;
    private WS.WebSocket? socket;
    private CancellationTokenSource? cancellationSource;
    private Channel<QueuedMessage>? messageChannel;
    private EventHandler? opened;
    private EventHandler<WebSocketCloseStatus>? closed;
    private EventHandler? socketOpened;
    private EventHandler<Exception>? failed;
    private EventHandler<UserEventArgs>? followedHandler;
    private EventHandler<ChannelUpdateEventArgs>? channelUpdatedHandler;
    private EventHandler<SecondEventArgs>? secondHandler;
    private EventHandler<ThirdEventArgs>? thirdHandler;
    private EventHandler<RaidEventArgs>? raidUpdatedHandler;
    private EventHandler<BitsReceivedEventArgs>? bitsReceivedHandler;
    private EventHandler<SubscriptionEvent>? subscriptionHandler;
    private EventHandler<BitsEventArgs>? bitsHandler;
    private EventHandler<RewardUpdatedArgs>? rewardUpdatedHandler;
    private EventHandler<RewardDeletedArgs>? rewardDeletedHandler;
    private EventHandler<RewardCreatedArgs>? rewardCreatedHandler;
    private EventHandler<ProgressArgs>? hypeTrainUpdatedHandler;
    private EventHandler<LoadedArgs>? loadedHandler;
    private EventHandler<GoalUpdatedArgs>? goalUpdatedHandler;
    private EventHandler<GoalDeletedArgs>? goalDeletedHandler;
    private EventHandler<GoalCreatedArgs>? goalCreatedHandler;
    private EventHandler<PollEventArgs>? pollHandler;
    private EventHandler<GoalContributionArgs>? goalContributionHandler;
    private EventHandler<RaidEventArgs>? raidCancelledHandler;
    private EventHandler<FailedEventArgs>? failedHandler;
    private EventHandler<CommerceEventArgs>? commerceHandler;
    private EventHandler<ConnectionArgs>? connectedHandler;
    private EventHandler<CreatorGoalEventArgs>? creatorGoalHandler;
    private EventHandler<ChatEventArgs>? chatHandler;
    private EventHandler<BroadcastEventArgs>? broadcastHandler;
    private EventHandler<StateArgs>? startedHandler;
    private EventHandler<StateArgs>? stoppedHandler;
    private EventHandler<StateArgs>? pausedHandler;
    private EventHandler<SessionArgs>? resumedHandler;
    private EventHandler<SessionArgs>? resetHandler;
    private EventHandler<CampaignGoalProgressArgs>? charityProgressHandler;
    private EventHandler<CampaignGoalUpdatedArgs>? charityDonationHandler;
    private EventHandler<ShoutoutEvent>? shoutoutHandler;
    private EventHandler<SavedArgs>? savedHandler;
    private EventHandler<ClosedArgs>? closedHandler3;
    private EventHandler<AlertEventArgs>? alertReceivedHandler;
    private EventHandler<ClaimEventArgs>? claimReceivedHandler;
    private EventHandler<ClearedArgs>? clearedHandler;
    private EventHandler<CheerEventArgs>? cheerReceivedHandler;
    private EventHandler<ExtensionEventArgs>? extensionReceivedHandler;
    private TaskCompletionSource<bool>? pongSource;
    private DateTime connectedAt;
    private DateTime lastMessageAt;
    private int pingAttempts;
    private ParticipantUser? hypeTrainConductor;
    private int listenNonce;
    private int unlistenNonce;
    private int sendCount;
    private int receiveCount;
    #endregion

    #region Logger

    /// <summary>
    /// Each access builds a new Serilog logger enriched with a SourceContext property set to this
    /// type's full name; passing false stores the name as a plain scalar rather than destructuring
    /// it.
    /// </summary>
    protected static Serilog.ILogger Logger => Serilog.Log.ForContext("SourceContext", typeof(WebSocketClient).FullName, false);

    #endregion

    /// <summary>
    /// The fixed constant unless the TWITCH_PUBSUB_URL setting points the client at another endpoint.
    /// </summary>
    public string Endpoint => websocketUri;

    /// <summary>
    /// The null check comes first, so before any socket exists this returns false without touching
    /// the socket.
    /// </summary>
    public bool IsSocketOpen => socket != null && IsSocketAlive(socket);

    /// <summary>
    /// Has a private setter, so only this class can change the value.
    /// </summary>
    public int LatestConnectionLoginResponse { get; private set; }

    public string LatestConnectionLoginDescription { get; private set; }

    public bool IsListening
    {
        get => isListening;
        protected set => isListening = value;
    }

    /// <summary>
    /// The public setter accepts any int without validation, including negative values.
    /// </summary>
    public int ReconnectAttempts
    {
        get => reconnectAttempts;
        set => reconnectAttempts = value;
    }

    public string? AuthToken
    {
        get => authToken;
        set => authToken = value;
    }

    #region Events
    /// <summary>
    /// Subscriptions go through AddHandlerTo and RemoveHandlerFrom instead of the
    /// compiler-generated accessors; the other events below follow the same pattern.
    /// </summary>
    public event EventHandler<object?>? MessageReceived
    {
        add => AddHandlerTo(ref messageReceived, value);
        remove => RemoveHandlerFrom(ref messageReceived, value);
    }

    public event EventHandler<object?>? MessageSent
    {
        add => AddHandlerTo(ref messageSent, value);
        remove => RemoveHandlerFrom(ref messageSent, value);
    }

    public event EventHandler? Closing
    {
        add => AddHandlerTo(ref opened, value);
        remove => RemoveHandlerFrom(ref opened, value);
    }

    public event EventHandler<WebSocketCloseStatus>? Closed
    {
        add => AddHandlerTo(ref closed, value);
        remove => RemoveHandlerFrom(ref closed, value);
    }

    public event EventHandler? SocketOpened
    {
        add => AddHandlerTo(ref socketOpened, value);
        remove => RemoveHandlerFrom(ref socketOpened, value);
    }

    public event EventHandler<Exception>? Failed
    {
        add => AddHandlerTo(ref failed, value);
        remove => RemoveHandlerFrom(ref failed, value);
    }

    public event EventHandler<UserEventArgs>? Followed
    {
        add => AddHandlerTo(ref followedHandler, value);
        remove => RemoveHandlerFrom(ref followedHandler, value);
    }
    #endregion

    /// <summary>
    /// Lock-free subscribe. The method reads the field, builds a combined delegate, and uses
    /// CompareExchange to swap it in only if the field still holds the value that was read. If
    /// thread A reads H1 while thread B stores H1+H2, A's exchange fails and returns H1+H2. A then
    /// loops and combines again, giving H1+H2+H3, so B's handler is not lost. Combine with a null
    /// field returns the new handler alone.
    /// </summary>
    private void AddHandlerTo<T>(ref T field, T value) where T : Delegate
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            T combined = (T)CombineHandlers(previous, value);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Mirrors AddHandlerTo, retrying until the exchange succeeds. Delegate.Remove drops the last
    /// matching occurrence of the handler; if the handler is not present, the field is unchanged,
    /// and removing the only handler leaves the field null.
    /// </summary>
    private void RemoveHandlerFrom<T>(ref T field, T value) where T : Delegate
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            T remaining = (T)RemoveHandler(previous, value);
            current = Interlocked.CompareExchange(ref field, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Delegate.Combine appends value to the invocation list; a null value returns the existing
    /// handlers unchanged.
    /// </summary>
    private static Delegate CombineHandlers(Delegate handlers, Delegate value) => Delegate.Combine(handlers, value);

    private static Delegate RemoveHandler(Delegate handlers, Delegate value) => Delegate.Remove(handlers, value);

    /// <summary>
    /// Reads WebSocketSharp's IsAlive for the given socket; callers must pass a non-null socket, as
    /// IsSocketOpen ensures.
    /// </summary>
    private static bool IsSocketAlive(WS.WebSocket socket) => socket.IsAlive;
}
