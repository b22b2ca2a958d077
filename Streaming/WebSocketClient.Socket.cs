/*
 * Owns the WebSocketSharp socket. The entry methods collect topic names of the form prefix.id,
 * BuildAndSendPayload sends them with a token in one LISTEN request, and SendJson writes compact
 * JSON only while the connection is listening. The socket callbacks drive everything else: opening
 * sets the timestamps, marks the client as listening and starts HeartbeatLoop; each text or binary
 * frame is parsed and queued for ReadMessagesAsync; closing completes that queue, detaches the
 * handlers and drops the socket.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using WebSocketSharp;

#nullable enable
public partial class WebSocketClient
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnHeartbeatElapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        // The server answers this PING with a PONG, which ProcessMessage uses to complete
        // PingAsync.
        JObject ping = new JObject()
        {
            {
                "type",
                "PING"
            }
        };
        SendJson(ping);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddAdsManagerEntry(string id)
    {
        // Topics only accumulate here; they reach the server when BuildAndSendPayload runs.
        topics.Add($"ads-manager.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddFriendsListEntry(string id)
    {
        topics.Add($"friends-list.{id}");
        // One call adds two topics for the same id.
        topics.Add($"pv_redux.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddUserPropertiesEntry(string id)
    {
        topics.Add($"user-properties-update.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddSubscriptionsEntry(string id)
    {
        topics.Add($"channel-subscribe-events-v1.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddCommunityPointsEntry(string id)
    {
        topics.Add($"community-points-channel-v1.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddModeratorActionsEntry(string id)
    {
        topics.Add($"chat_moderator_actions.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddCheerEventsEntry(string id)
    {
        topics.Add($"channel-cheer-events.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddDropEventsEntry(string id)
    {
        topics.Add($"channel-drop-events.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddUserPointsEntry(string id)
    {
        topics.Add($"community-points-user-v1.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddUserPredictionsEntry(string id)
    {
        topics.Add($"predictions-user-v1.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddRaidEntry(string id)
    {
        topics.Add($"raid.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddBitsEntry(string id)
    {
        topics.Add($"channel-bits-events-v2.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddAutomodEntry(string id)
    {
        topics.Add($"automod.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddWhispersEntry(string id)
    {
        topics.Add($"whispers.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddVideoPlaybackEntry(string id)
    {
        topics.Add($"video-playback-by-id.{id}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BuildAndSendPayload(string authToken)
    {
        Logger.Debug("Listening to {Count} topics", topics.Count);
        JObject request = new JObject();
        request.Add("type", "LISTEN");
        // All collected topics go in one request. For example, AddRaidEntry("7") and
        // AddBitsEntry("7") give the topics raid.7 and channel-bits-events-v2.7.
        request.Add(
            "data",
            new JObject()
            {
                {
                    "topics",
                    new JArray(topics)
                },
                {
                    "auth_token",
                    authToken
                }
            }
        );
        SendJson(request);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendJson(JObject message)
    {
        // When the client is not listening, the message is logged and dropped rather than held for
        // later.
        if (!IsListening)
        {
            Logger.Error("Connection not open");
            return;
        }

        try
        {
            // The sent event is raised only after Send returns without throwing; a
            // WebSocketException is logged and swallowed.
            socket!.Send(message.ToString(Formatting.None));
            RaiseMessageSent(message);
        }
        catch (WebSocketException ex)
        {
            Logger.Debug("Error while sending data to the websocket - {Message}", ex.Message);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseSocket()
    {
        if (socket == null)
        {
            return;
        }

        try
        {
            // Close runs before Dispose, and any exception from either is swallowed. The socket
            // field is left for OnSocketClosed to clear.
            socket.Close(CloseStatusCode.Normal, "CLosing");
            WebSocket? current = socket;
            if (current != null)
            {
                ((IDisposable)current).Dispose();
            }
        }
        catch
        {
        }
    }

    private void OnSocketOpened(object? sender, EventArgs e)
    {
        // lastMessageAt starts at open time, so the heartbeat's thirty-second silence check counts
        // from here.
        lastMessageAt = DateTime.Now;
        connectedAt = DateTime.Now;
        // This is set before the heartbeat starts, because PingAsync and SendJson send nothing
        // while it is false.
        IsListening = true;
        Task.Run(HeartbeatLoop);
        RaiseSocketOpened();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketClosed(object? sender, CloseEventArgs e)
    {
        // Completing the writer lets ReadMessagesAsync finish the buffered messages and then exit.
        // Detaching the handlers stops this socket from calling back after the field is cleared.
        messageChannel.Writer.Complete();
        socket!.OnOpen -= OnSocketOpened;
        socket.OnClose -= OnSocketClosed;
        socket.OnError -= OnSocketError;
        socket.OnMessage -= OnSocketMessage;
        socket = null;
        Logger.Debug("Connection closed from server");
        // An unclean close is reported with the internal server error status.
        RaiseClosed(e.WasClean ? System.Net.WebSockets.WebSocketCloseStatus.NormalClosure : System.Net.WebSockets.WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketError(object? sender, WebSocketSharp.ErrorEventArgs e)
    {
        Logger.Error(e.Exception, "Connection error from server with message - {Message} ", e.Exception?.Message ?? e.Message);
        RaiseFailed(e.Exception);
    }

    private void OnSocketMessage(object? sender, MessageEventArgs e)
    {
        string data = string.Empty;
        if (e.IsText)
        {
            data = e.Data;
        }
        else if (e.IsBinary)
        {
            data = Encoding.UTF8.GetString(e.RawData);
        }

        // Any frame counts as activity for the heartbeat, even one that then fails to parse.
        lastMessageAt = DateTime.Now;
        try
        {
            // Text that is not JSON is dropped without logging, and only JSON objects are queued.
            JObject message = (JObject)JToken.Parse(data);
            messageChannel.Writer.TryWrite(new QueuedMessage(message));
        }
        catch (JsonReaderException)
        {
        }
    }

    /// <summary>
    /// Puts JSON text on the same queue as socket frames, so it passes through ProcessMessage as if
    /// it had been received. Unlike OnSocketMessage, a parse error here reaches the caller.
    /// </summary>
    public void EnqueueJsonText(string json)
    {
        using TextReader textReader = new StringReader(json);
        using JsonReader jsonReader = new JsonTextReader(textReader);
        JObject message = (JObject)JToken.ReadFrom(jsonReader);
        messageChannel.Writer.TryWrite(new QueuedMessage(message));
    }
}
