/*
 * Opens the web socket connection and reports how it went. ConnectAsync runs under connectLock and
 * resets the per-connection state: topics, the cancellation source and the message channel. It
 * then wires the socket callbacks, waits for the first open or close, and starts ReadMessagesAsync
 * to drain the channel. The Raise methods forward to the event fields.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

public partial class WebSocketClient
{
    private HashSet<ParticipantUser> hypeTrainContributors = new HashSet<ParticipantUser>();

    private string authToken = string.Empty;
    private readonly List<string> topics = new List<string>();

    /// <summary>
    /// There is one permit, so overlapping ConnectAsync calls run one at a time, and every exit
    /// path releases it in the finally block.
    /// </summary>
    private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1);

    public void RaiseOpened()
    {
        opened?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseClosed(System.Net.WebSockets.WebSocketCloseStatus status)
    {
        // This is cleared before handlers run, so a handler that reconnects does not hit the
        // IsListening early return in ConnectAsync.
        IsListening = false;
        closed?.Invoke(this, status);
    }

    private void RaiseFailed(Exception exception)
    {
        failed?.Invoke(this, exception);
    }

    public void RaiseSocketOpened()
    {
        socketOpened?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseMessageReceived(JObject message)
    {
        messageReceived?.Invoke(this, message);
    }

    private void RaiseMessageSent(JObject response)
    {
        messageSent?.Invoke(this, response);
    }

    public async Task<bool> ConnectAsync()
    {
        TaskCompletionSource<bool> opened = new TaskCompletionSource<bool>();
        await connectLock.WaitAsync();

        try
        {
            if (IsListening)
            {
                // This return keeps the LatestConnectionLogin values from the previous attempt,
                // since only the paths below set them.
                return true;
            }

            Logger.Debug("ConnectAsync: PubSub already connected. Disconnect first.");
            Logger.Debug("ConnectAsync: connecting.");
            topics.Clear();

            cancellationSource = new CancellationTokenSource();

            // SingleReader matches the one ReadMessagesAsync task started after the socket opens.
            messageChannel = Channel.CreateUnbounded<QueuedMessage>(new UnboundedChannelOptions { SingleReader = true });

            socket = new WebSocket(websocketUri, new string[] { });
            socket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            socket.OnOpen += OnSocketOpened;
            socket.OnClose += OnSocketClosed;
            socket.OnError += OnSocketError;
            socket.OnMessage += OnSocketMessage;
            // Whichever of open or close fires first decides the awaited task, and the Try forms
            // make the later callback a no-op. A close before open makes the await throw
            // MessageException, which the general catch turns into RaiseFailed and false.
            socket.OnOpen += (sender, e) => opened.TrySetResult(true);
            socket.OnClose += (sender, e) => opened.TrySetException(new MessageException(e.Reason));
            socket.Connect();
            await opened.Task;

            // Fire off a task to keep track of the queued messages. Execute this async and never await the results.
            Task.Factory.StartNew(ReadMessagesAsync, TaskCreationOptions.LongRunning);
        }
        catch (WebSocketException weEx)
        {
            if (weEx.InnerException is WebException ex)
            {
                // An HTTP response supplies its own status code, for example 401 with its
                // description; otherwise 500 and the exception message are recorded.
                if (ex.Response is HttpWebResponse response)
                {
                    LatestConnectionLoginResponse = (int)response.StatusCode;
                    LatestConnectionLoginDescription = response.StatusDescription;
                }
                else
                {
                    LatestConnectionLoginResponse = 500;
                    LatestConnectionLoginDescription = ex.Message;
                }

                RaiseFailed(ex);
            }
            else
            {
                // A throw inside a catch clause is not caught by the sibling catch below, so the
                // caller gets this exception, while finally still releases the lock.
                throw;
            }

            return false;
        }
        catch (Exception e)
        {
            RaiseFailed(e);
            return false;
        }
        finally
        {
            connectLock.Release();
        }

        LatestConnectionLoginResponse = 200;
        LatestConnectionLoginDescription = string.Empty;
        return true;
    }

    internal struct QueuedMessage
    {
        public DateTime ReceivedAt;
        public JObject Message;

        public QueuedMessage(JObject message)
        {
            ReceivedAt = GetCurrentTimestamp();
            Message = message;
        }

        internal static DateTime GetCurrentTimestamp()
        {
            return Clock.GetNow();
        }
    }
}
