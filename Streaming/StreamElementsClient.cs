/*
 * Client for a realtime event socket that raises typed events for donations, merch and
 * redemptions. ConnectAsync first authorizes or refreshes OAuth tokens through ApiClient, then
 * opens a WebSocketSharp connection. Its OnMessage handler splits incoming text into lines and
 * queues them on a channel. A single ProcessQueueAsync loop passes each line to
 * HandleIncomingAsync, which parses the Engine.IO/Socket.IO framing, starts pinging and routes
 * events by name and provider. WebSocket_OnClose tears down the timer, channel and socket, so each
 * reconnect builds them afresh.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Timer = System.Timers.Timer;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public class StreamElementsClient
{
    public event EventHandler<OAuthToken> TokenChanged;

    public event EventHandler<LogEventArgs> Log;

    /// <summary>
    /// True only while a socket object exists and reports itself alive. It is false before
    /// ConnectAsync and after WebSocket_OnClose nulls the field.
    /// </summary>
    public bool IsConnected => _webSocket?.IsAlive ?? false;

    public event EventHandler<string> TextReceived;

    public event EventHandler<object> MessageSent;

    public event EventHandler<string> Connected;

    public event EventHandler Connecting;

    public event EventHandler Ready;

    public event EventHandler Heartbeat;

    public event EventHandler<WebSocketCloseStatus> Closed;

    public event EventHandler Opened;

    public event EventHandler Errored;

    public event EventHandler<DonationEvent> DonationReceived;

    public event EventHandler<MerchEvent> MerchReceived;

    public event EventHandler<RedemptionEvent> RedemptionReceived;

    public const string StreamElementsWebsocketServerURI = "wss://realtime.streamelements.com/socket.io/?EIO=3&transport=websocket";

    private const string OAuthRedirectURI = "http://localhost:8113/";

    private readonly string _jwtToken;
    private readonly ApiClient _apiClient;
    protected readonly List<string> scopes;

    /// <summary>
    /// Replaced by authorization and refresh, and becomes null when either returns null. A null
    /// value sends the next ConnectAsync down the authorize branch.
    /// </summary>
    protected OAuthToken Tokens;

    /// <summary>
    /// Serializes SendTextAsync, so timer pings and other sends never call Send concurrently.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSend = new SemaphoreSlim(1);
    private readonly SemaphoreSlim _semaphoreWebSocket = new SemaphoreSlim(1);

    private readonly object _lockWebSocket = new object();

    /// <summary>
    /// Recreated on each connect and completed on close. After that, TryWrite returns false and new
    /// messages are dropped.
    /// </summary>
    private Channel<string> _messageChannel;
    private WebSocket _webSocket;

    /// <summary>
    /// Created when the Open packet arrives, then stopped and released on close.
    /// </summary>
    private Timer _pingTimer;

    /// <summary>
    /// Tokens must be non-null, because its access and refresh values seed the builder together
    /// with the redirect URI and scopes. The resulting ApiClient serves every later authorize and
    /// refresh.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StreamElementsClient(string jwtToken, List<string> scopes, OAuthToken tokens, string oAuthRedirectUri = OAuthRedirectURI)
    {
        _jwtToken = jwtToken;
        this.scopes = scopes;

        Tokens = tokens;

        var builder = new ApiRequestBuilder();
        builder.SetName(Module.o<string>(-939983800));
        builder.SetAccessToken(Tokens.Access);
        builder.SetRefreshToken(Tokens.Refresh);
        builder.SetRedirectUri(oAuthRedirectUri);
        builder.SetClientId(Module.p<string>(162174091));
        builder.SetClientSecret(Module.p<string>(1693886294));
        builder.SetAuthorizeUrl(Module.p<string>(-1420466566));
        builder.SetTokenUrl(Module.q<string>(1302316898));
        builder.SetScopes(this.scopes);
        _apiClient = new ApiClient(builder);
    }

    /// <summary>
    /// Each tick sends a fixed text with logging off, so pings are not written to the verbose log.
    /// </summary>
    private async void _pingTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        await SendTextAsync(Module.r<string>(-1290899601), true);
    }

    /// <summary>
    /// Emits the authentication event carrying Tokens.AuthToken with logging off, so the token text
    /// is not logged. Before the socket is connected, it only logs an error.
    /// </summary>
    public async Task StartAsync()
    {
        var payload = new JObject();
        payload[Module.p<string>(1031816392)] = Module.o<string>(77275689);
        payload[Module.o<string>(-1504669350)] = Tokens.AuthToken;
        await EmitAsync(Module.s<string>(1306668389), payload, false);
    }

    /// <summary>
    /// Places the event name and compact JSON between fixed text pieces to form one outgoing frame;
    /// Formatting.None keeps it on a single line.
    /// </summary>
    private async Task EmitAsync(string eventName, JObject data, bool log = true)
    {
        await SendTextAsync(string.Concat(Module.p<string>(-1303948253), eventName, Module.o<string>(-2108431555), data.ToString(Formatting.None), Module.q<string>(-1990541037)), log);
    }

    /// <summary>
    /// When disconnected, the text is not sent and only an error is logged, including the text only
    /// when log is true; this case never throws.
    /// </summary>
    public async Task SendTextAsync(string text, bool log = true)
    {
        if (!IsConnected)
        {
            if (log)
                Serilog.Log.Error<string>(Module.r<string>(1026833975) + text, text);
            else
                Serilog.Log.Error(Module.r<string>(1026833975));
            return;
        }

        if (log)
            Serilog.Log.Verbose(Module.r<string>(-90214929) + text);

        await _semaphoreSend.WaitAsync();
        try
        {
            try
            {
                // WebSocket_OnClose can null _webSocket between the IsConnected check and this
                // call; that NullReferenceException is swallowed. Send failures are logged at
                // debug level, and MessageSent is then skipped.
                _webSocket.Send(text);
                MessageSent?.Invoke(this, text);
            }
            catch (NullReferenceException)
            {
            }
            catch (WebSocketException ex)
            {
                Serilog.Log.Debug(Module.p<string>(1988654196) + ex.Message);
            }
        }
        finally
        {
            _semaphoreSend.Release();
        }
    }

    /// <summary>
    /// Runs a full authorization and replaces Tokens even when the result is null.
    /// AuthorizationException and TimeoutException become Log events and return false; other
    /// exceptions propagate.
    /// </summary>
    public async Task<bool> EnsureConnectedAsync()
    {
        try
        {
            Tokens = await _apiClient.AuthorizeAsync(null, true, null);
            if (Tokens == null)
            {
                Log?.Invoke(this, new LogEventArgs(Module.q<string>(1944307758), Module.q<string>(-612601864), true));
                return false;
            }

            TokenChanged?.Invoke(this, Tokens);
            return true;
        }
        catch (AuthorizationException ex)
        {
            Log?.Invoke(this, new LogEventArgs(Module.q<string>(1944307758), ex.Message, true));
        }
        catch (TimeoutException ex)
        {
            Log?.Invoke(this, new LogEventArgs(Module.o<string>(-939983800), ex.Message, true));
        }

        return false;
    }

    /// <summary>
    /// On TokenRefreshException, Tokens keeps its old value and false is returned. A null result
    /// does replace Tokens, so the next ConnectAsync takes the authorize path.
    /// </summary>
    public async Task<bool> RefreshTokenAsync()
    {
        try
        {
            Tokens = await _apiClient.RefreshAsync(Tokens);
        }
        catch (TokenRefreshException ex)
        {
            Serilog.Log.Error(ex, Module.o<string>(375249126) + ex.Message);
            Log?.Invoke(this, new LogEventArgs(Module.s<string>(-1599642576), Module.o<string>(1812115112), true));
            return false;
        }

        if (Tokens == null)
        {
            Log?.Invoke(this, new LogEventArgs(Module.q<string>(1944307758), Module.q<string>(1103348174), true));
            return false;
        }

        TokenChanged?.Invoke(this, Tokens);
        return true;
    }

    /// <summary>
    /// Refreshes only when ExpiresAt is already past and does not check the outcome. The returned
    /// value can therefore be the old token after a refresh exception, or null after a null result.
    /// </summary>
    internal async Task<OAuthToken> GetTokenAsync(bool refreshIfExpired = true)
    {
        if (refreshIfExpired && Tokens.ExpiresAt < DateTimeOffset.Now)
            await RefreshTokenAsync();

        return Tokens;
    }

    /// <summary>
    /// Clears the fields in place, so anything holding the same OAuthToken sees them cleared; a
    /// null Tokens is left alone.
    /// </summary>
    public void ResetState()
    {
        if (Tokens == null) return;

        Tokens.Access = null;
        Tokens.Refresh = null;
        Tokens.Expiry = 0L;
    }

    /// <summary>
    /// Returns true at once if the socket is already alive. Without a stored Jwt, a reconnect gives
    /// up while a first connect runs full authorization; with a Jwt, the tokens are refreshed. Any
    /// failure in those steps returns false before a socket is made.
    /// </summary>
    public async Task<bool> ConnectAsync(bool reconnect = false)
    {
        await _semaphoreWebSocket.WaitAsync();
        try
        {
            if (IsConnected)
                return true;

            if (Tokens == null || string.IsNullOrEmpty(Tokens.Jwt))
            {
                if (reconnect)
                {
                    Serilog.Log.Debug(Module.r<string>(878982185));
                    return false;
                }

                if (!await EnsureConnectedAsync())
                    return false;
            }
            else if (!await RefreshTokenAsync())
            {
                return false;
            }

            Connecting?.Invoke(this, EventArgs.Empty);
            Serilog.Log.Debug(Module.o<string>(-1673194396));

            // SingleReader matches the one ProcessQueueAsync loop started below. The channel must
            // exist before Connect, because OnMessage writes to it.
            _messageChannel = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
            _webSocket = new WebSocket(Module.p<string>(-1145761480));
            _webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            _webSocket.OnOpen += WebSocket_OnOpen;
            _webSocket.OnClose += WebSocket_OnClose;
            _webSocket.OnError += WebSocket_OnError;
            _webSocket.OnMessage += WebSocket_OnMessage;
            _webSocket.Connect();

            // Connect is synchronous in WebSocketSharp, so a dead socket here means the connection
            // failed. The socket is disposed and false returned without starting the queue loop.
            if (!IsConnected)
            {
                ((IDisposable)_webSocket)?.Dispose();
                _webSocket = null;
                return false;
            }

            _ = Task.Run(() => ProcessQueueAsync());
        }
        catch (WebSocketException ex)
        {
            // When the exception wraps a WebException, Errored is raised and false returned. Any
            // other WebSocketException disposes the socket, stops the timer, completes the channel
            // and is rethrown.
            var webException = ex.InnerException as WebException;
            if (webException != null)
            {
                var response = (HttpWebResponse)webException.Response;
                Errored?.Invoke(this, EventArgs.Empty);
                return false;
            }

            ((IDisposable)_webSocket)?.Dispose();
            _webSocket = null;

            if (_pingTimer != null)
            {
                _pingTimer.Elapsed -= _pingTimer_Elapsed;
                _pingTimer.Stop();
                _pingTimer = null;
            }

            _messageChannel.Writer.Complete();
            throw;
        }
        finally
        {
            // Runs on every exit, including early returns and the rethrow, so a failed connect
            // never leaves later ConnectAsync calls waiting.
            _semaphoreWebSocket.Release();
        }

        return true;
    }

    /// <summary>
    /// Closes with a normal status and disposes, swallowing any exception. The field stays set
    /// here; the timer, channel and handlers are cleaned up by WebSocket_OnClose.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseWebsocket()
    {
        if (_webSocket == null) return;

        try
        {
            _webSocket.Close(CloseStatusCode.Normal, Module.s<string>(1186851429));
            ((IDisposable)_webSocket)?.Dispose();
        }
        catch
        {
        }
    }

    private void WebSocket_OnOpen(object sender, EventArgs e)
    {
        Opened?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Stops the ping timer and completes the channel, so ProcessQueueAsync drains what is queued
    /// and ends. It then unhooks all four handlers and drops the socket, which turns IsConnected
    /// false. A clean close is reported as NormalClosure and any other as InternalServerError.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WebSocket_OnClose(object sender, CloseEventArgs e)
    {
        if (_pingTimer != null)
        {
            _pingTimer.Elapsed -= _pingTimer_Elapsed;
            _pingTimer.Stop();
            _pingTimer = null;
        }

        _messageChannel.Writer.Complete();

        _webSocket.OnOpen -= WebSocket_OnOpen;
        _webSocket.OnClose -= WebSocket_OnClose;
        _webSocket.OnError -= WebSocket_OnError;
        _webSocket.OnMessage -= WebSocket_OnMessage;
        _webSocket = null;

        Serilog.Log.Debug(Module.q<string>(-524171320));
        RaiseClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WebSocket_OnError(object sender, ErrorEventArgs e)
    {
        Serilog.Log.Debug(Module.s<string>(1999646357) + e.Message + Module.s<string>(1187391508));

        Errored?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Binary frames are decoded as UTF-8. A frame holding two lines joined by Environment.NewLine
    /// queues two messages, and an empty frame queues none.
    /// </summary>
    private void WebSocket_OnMessage(object sender, MessageEventArgs e)
    {
        var responses = string.Empty;

        if (e.IsText)
            responses = e.Data;

        if (e.IsBinary)
            responses = Encoding.UTF8.GetString(e.RawData);

        var splitResponses = responses.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var response in splitResponses)
        {
            if (response.Length > 0)
            {
                _messageChannel.Writer.TryWrite(response);
            }
        }
    }

    /// <summary>
    /// Puts a message in the same queue as received frames, so it is handled as if it came from the
    /// socket. Before the first ConnectAsync the channel is null and this throws; after a close,
    /// the message is dropped.
    /// </summary>
    public void EnqueueMessage(string message)
    {
        _messageChannel.Writer.TryWrite(message);
    }

    /// <summary>
    /// WaitToReadAsync returns false only once the channel is completed and empty, which ends the
    /// loop. Messages are handled one at a time in arrival order, and an exception from one is
    /// logged so the rest still run.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        while (await _messageChannel.Reader.WaitToReadAsync())
        {
            while (_messageChannel.Reader.TryRead(out var message))
            {
                Serilog.Log.Verbose(Module.q<string>(1806135033) + message);
                try
                {
                    await HandleIncomingAsync(message);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Socket message not handled: {Message}", message);
                }
            }
        }
    }

    /// <summary>
    /// The first character is the engine packet type and, for messages, the second is the socket
    /// packet type; for example, 42[...] yields 4, then 2, then the JSON text [...]. A non-digit
    /// makes Convert.ToInt32 throw, which the queue loop logs. Types without a case are ignored.
    /// </summary>
    public async Task HandleIncomingAsync(string message)
    {
        var packetType = (EnginePacketType)Convert.ToInt32(message.Substring(0, 1));

        switch (packetType)
        {
            case EnginePacketType.Open:
                var openData = message.Substring(1);
                var openJson = JObject.Parse(openData);
                _pingTimer = new Timer();
                _pingTimer.Elapsed += _pingTimer_Elapsed;
                // The interval is in milliseconds, as System.Timers uses. When the token is absent
                // it is 25000, one ping every 25 seconds, repeating until WebSocket_OnClose stops
                // the timer.
                _pingTimer.Interval = openJson?.SelectToken(Module.r<string>(-668159127))?.Value<int>() ?? 25000;
                _pingTimer.Start();
                break;

            case EnginePacketType.Message:
                var socketPacketType = (SocketPacketType)Convert.ToInt32(message.Substring(1, 1));

                switch (socketPacketType)
                {
                    case SocketPacketType.Disconnected:
                        CloseWebsocket();
                        break;

                    case SocketPacketType.Connected:
                        Connected?.Invoke(this, Module.p<string>(-1145761480));
                        break;

                    case SocketPacketType.Event:
                        var payloadText = message.Substring(2);
                        TextReceived?.Invoke(this, payloadText);

                        // The payload is a JSON array of name then data; an array with fewer than
                        // two entries throws on payload[1], and the queue loop logs it.
                        var payload = JArray.Parse(payloadText);
                        var eventNameToken = payload[0];
                        var eventData = payload[1];

                        if (JsonExtensions.IsNullOrEmpty(eventData) || JsonExtensions.IsNullOrEmpty(eventNameToken))
                            return;

                        // The name is lower-cased before comparison, so the sender's casing does
                        // not matter as long as the compared values are lower case.
                        var eventName = eventNameToken.Value<string>().ToLowerInvariant();

                        if (eventName == Module.q<string>(1153090355))
                        {
                            var clientId = eventData.Value<string>(Module.q<string>(-1902110493));
                            var channelId = eventData.Value<string>(Module.o<string>(2010195364));
                            var project = eventData.Value<string>(Module.o<string>(-251959072));
                            Ready?.Invoke(this, EventArgs.Empty);
                        }
                        else if (eventName == Module.r<string>(2134173006))
                        {
                            Heartbeat?.Invoke(this, EventArgs.Empty);
                        }
                        else if (eventName == Module.r<string>(-915313342))
                        {
                            return;
                        }
                        else if (eventName == Module.r<string>(330167606))
                        {
                            // The envelope holds a provider, a type and a data object. type is
                            // required; provider is read with null-conditionals and may be
                            // missing.
                            var provider = eventData[Module.s<string>(-435497953)];
                            var type = eventData[Module.p<string>(309558042)];
                            var data = eventData[Module.q<string>(-712086226)];

                            if (JsonExtensions.IsNullOrEmpty(type))
                                return;

                            var providerName = provider?.Value<string>()?.ToLowerInvariant();
                            var eventType = type.Value<string>().ToLowerInvariant();

                            // One provider is ignored and two get their own handlers. Every other
                            // value goes to HandleDefaultProviderEvent, the only handler that also
                            // recognises redemptions.
                            if (providerName == Module.p<string>(-2046269419))
                                HandleFirstProviderEvent(eventType, data);
                            else if (providerName == Module.s<string>(29187754))
                                return;
                            else if (providerName == Module.s<string>(259100252))
                                HandleSecondProviderEvent(eventType, data);
                            else
                                HandleDefaultProviderEvent(eventType, data);
                        }
                        else if (eventName == Module.q<string>(1291263080))
                        {
                            HandleRedemption(eventData);
                        }
                        else
                        {
                            Console.WriteLine(Module.p<string>(1912261515) + eventName);
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Recognises two event types and turns data into a DonationEvent or MerchEvent with a second
    /// string argument. Any other type is dropped without logging.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleFirstProviderEvent(string eventType, JToken data)
    {
        if (eventType == Module.s<string>(-1598562418))
        {
            var donation = data.ToObject<DonationPayload>();
            DonationReceived?.Invoke(this, new DonationEvent(donation, Module.s<string>(26487359)));
        }
        else if (eventType == Module.p<string>(-87066768))
        {
            var response = data.ToObject<MerchPayload>();
            MerchReceived?.Invoke(this, new MerchEvent(response, Module.r<string>(1803383023)));
        }
    }

    /// <summary>
    /// Handles donations, merch and redemptions; unknown types are logged at debug level with their
    /// compact JSON.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleDefaultProviderEvent(string eventType, JToken data)
    {
        if (eventType == Module.s<string>(-1598562418))
        {
            var donation = data.ToObject<DonationPayload>();
            DonationReceived?.Invoke(this, new DonationEvent(donation, Module.p<string>(-1318609658)));
        }
        else if (eventType == Module.q<string>(1900092486))
        {
            var response = data.ToObject<MerchPayload>();
            MerchReceived?.Invoke(this, new MerchEvent(response, Module.r<string>(-311992614)));
        }
        else if (eventType == Module.p<string>(289495226))
        {
            var redemption = data.ToObject<RedemptionPayload>();
            RedemptionReceived?.Invoke(this, new RedemptionEvent(redemption));
        }
        else
        {
            Serilog.Log.Debug(string.Concat(Module.p<string>(-1720635879), eventType, Module.r<string>(-2051781992), data.ToString(Formatting.None), Module.r<string>(-1429041518)));
        }
    }

    /// <summary>
    /// Works like the default handler but without redemptions; unknown types are logged the same
    /// way.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleSecondProviderEvent(string eventType, JToken data)
    {
        if (eventType == Module.r<string>(246531838))
        {
            var donation = data.ToObject<DonationPayload>();
            DonationReceived?.Invoke(this, new DonationEvent(donation, Module.s<string>(259100252)));
        }
        else if (eventType == Module.q<string>(1900092486))
        {
            var response = data.ToObject<MerchPayload>();
            MerchReceived?.Invoke(this, new MerchEvent(response, Module.p<string>(-2122662100)));
        }
        else
        {
            Serilog.Log.Debug(string.Concat(Module.s<string>(375136659), eventType, Module.p<string>(-942047664), data.ToString(Formatting.None), Module.p<string>(615128766)));
        }
    }

    private void HandleRedemption(JToken data)
    {
        var redemption = data.ToObject<RedemptionPayload>();
    }

    public void RaiseConnected(string value)
    {
        Connected?.Invoke(this, value);
    }

    private void RaiseClosed(WebSocketCloseStatus? status)
    {
        Closed?.Invoke(this, status.GetValueOrDefault());
    }
}
