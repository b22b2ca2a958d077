/*
 * Tests SocketIoClient against a local SocketIoServer from Stubs.SocketIo, whose address reaches
 * the client through STREAMLABS_SOCKET_URL. Each test connects with its own token, which goes into
 * the query string. The test then passes that same token to the server's Push and ReceivedFrom, so
 * it addresses and reads only its own connection's frames. Client events are awaited through
 * TaskCompletionSource with WaitAsync, and server-side state is polled with UntilAsync; both are
 * bounded by Wait. EventFrame builds the "42" Socket.IO event frames the routing tests push.
 */
using System.Net.WebSockets;
using Stubs.SocketIo;
using Xunit;

public class StreamlabsTests
{
    // One stand-in server per test process: the setting is process-wide. Pings come every second.
    private static readonly Lazy<SocketIoServer> Server = new Lazy<SocketIoServer>(() =>
    {
        var server = new SocketIoServer(pingInterval: 1000);
        // The variable is set inside the Lazy, so it is set once and before the first client
        // exists.
        Environment.SetEnvironmentVariable("STREAMLABS_SOCKET_URL", server.Url);
        return server;
    });

    /// <summary>
    /// Five seconds bounds each wait; a ping every 1000 ms easily fits inside it.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private static async Task<SocketIoClient> ConnectAsync(string token)
    {
        // Reading Server.Value starts the server and sets the URL before the client below is
        // created.
        _ = Server.Value;
        var client = new SocketIoClient();
        // The query carries the test's token, Engine.IO protocol 3 and the websocket transport.
        client.SetQuery("?token=" + token + "&EIO=3&transport=websocket");
        var connected = new TaskCompletionSource<string>();
        client.Connected += (_, message) => connected.TrySetResult(message);
        Assert.True(await client.TryConnectAsync());
        // The Connected event must carry the literal message "Connected".
        Assert.Equal("Connected", await connected.Task.WaitAsync(Wait));
        return client;
    }

    private static async Task UntilAsync(Func<bool> condition)
    {
        // The loop polls every 20 ms until the condition holds or Wait has passed. The condition
        // is then asserted once more, so a timeout fails as a false assertion, not an exception.
        for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.Elapsed < Wait && !condition();)
            await Task.Delay(20);
        Assert.True(condition());
    }

    /// <summary>
    /// The message is inserted raw, so callers pass JSON text, while source and type are quoted
    /// without escaping. For example, EventFrame("a", "B", "[1]") gives
    /// 42["event",{"for":"a","type":"B","message":[1]}].
    /// </summary>
    private static string EventFrame(string source, string type, string message) =>
        "42[\"event\",{\"for\":\"" + source + "\",\"type\":\"" + type + "\",\"message\":" + message + "}]";

    [Fact]
    public async Task ConnectsAndDisconnectCarriesTheCloseStatus()
    {
        var client = await ConnectAsync("close");
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.Disconnected += (_, status) => closed.TrySetResult(status);
        Assert.True(client.IsAlive);

        client.Disconnect();

        // A client-side Disconnect reports NormalClosure and leaves IsAlive false.
        Assert.Equal(WebSocketCloseStatus.NormalClosure, await closed.Task.WaitAsync(Wait));
        Assert.False(client.IsAlive);
    }

    [Fact]
    public async Task ServerDisconnectFrameClosesTheSocket()
    {
        var client = await ConnectAsync("server-close");
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.Disconnected += (_, status) => closed.TrySetResult(status);

        // "41" is the Socket.IO disconnect packet, sent here from the server's side.
        Server.Value.Push("server-close", "41");

        Assert.Equal(WebSocketCloseStatus.NormalClosure, await closed.Task.WaitAsync(Wait));
        Assert.False(client.IsAlive);
    }

    [Fact]
    public async Task PingTimerSendsEngineIoPingsAtTheServersInterval()
    {
        var client = await ConnectAsync("ping");
        // "2" is the Engine.IO ping frame. With a 1000 ms interval it should reach the server well
        // within the five-second wait.
        await UntilAsync(() => Server.Value.ReceivedFrom("ping").Contains("2"));
        client.Disconnect();
    }

    [Fact]
    public async Task EventFramesAreRoutedBySourceAndTypeWithTheirPackets()
    {
        var client = await ConnectAsync("events");
        var received = new TaskCompletionSource<LinkingOpenedPacket>();
        var multistream = new TaskCompletionSource<LinkingOpenedByMultistreamPacket>();
        var chat = new TaskCompletionSource<MultistreamChatPacket>();
        client.LinkingOpened += (_, e) => received.TrySetResult(e.Packet);
        client.LinkingOpenedByMultistream += (_, e) => multistream.TrySetResult(e.Packet);
        client.MultistreamChatSent += (_, e) => chat.TrySetResult(e.Packet);

        // The first two frames differ only in the case of source and type, and both must route.
        // The third has source "external" and must still raise MultistreamChatSent.
        Server.Value.Push("events", EventFrame("Streamlabs", "LINKING_OPENED", "[{\"id\":7,\"name\":\"a\"}]"));
        Server.Value.Push("events", EventFrame("streamlabs", "linking_opened_by_multistream", "[{\"platform\":\"twitch\"}]"));
        Server.Value.Push("events", EventFrame("external", "MULTISTREAM_CHAT_SEND", "[{\"text\":\"hi\"}]"));

        var packet = await received.Task.WaitAsync(Wait);
        // Each packet's Fields come from the first object in the message array, and each value is
        // cast to its type.
        Assert.Equal(7, (int)packet.Fields["id"]);
        Assert.Equal("a", (string)packet.Fields["name"]);
        Assert.Equal("twitch", (string)(await multistream.Task.WaitAsync(Wait)).Fields["platform"]);
        Assert.Equal("hi", (string)(await chat.Task.WaitAsync(Wait)).Fields["text"]);
        client.Disconnect();
    }

    [Fact]
    public async Task FramesWithEmptyTypeOrPayloadAreSkipped()
    {
        var client = await ConnectAsync("skip");
        var raw = 0;
        var ids = new List<int>();
        // Handlers may run off the test thread, so the counter uses Interlocked and the list is
        // locked.
        client.RawEventReceived += (_, _) => Interlocked.Increment(ref raw);
        client.LinkingOpened += (_, e) => { lock (ids) ids.Add((int)e.Packet.Fields["id"]); };

        // The frame with an empty type and the one with an empty object both come before the valid
        // frame.
        Server.Value.Push("skip", EventFrame("streamlabs", "", "[{\"id\":1}]"));
        Server.Value.Push("skip", "42[\"event\",{}]");
        // A frame whose array is short fails alone; the frames after it are still handled.
        Server.Value.Push("skip", "42[\"event\"]");
        Server.Value.Push("skip", EventFrame("streamlabs", "linking_opened", "[{\"id\":3}]"));

        await UntilAsync(() => { lock (ids) return ids.Count > 0; });
        // The valid frame is pushed last, so once its id arrives all four frames have been seen.
        // RawEventReceived counted every one of them, including the skipped ones, but only id 3
        // was routed.
        Assert.Equal(4, raw);
        Assert.Equal(new[] { 3 }, ids);
        client.Disconnect();
    }

    [Fact]
    public async Task SendReachesTheServerOnlyWhileConnected()
    {
        var client = await ConnectAsync("send");
        var sent = new List<object>();
        client.MessageSent += (_, message) => sent.Add(message);

        // A send while connected reaches the server and raises MessageSent with the same string.
        await client.SendAsync("42[\"hello\"]");
        await UntilAsync(() => Server.Value.ReceivedFrom("send").Contains("42[\"hello\"]"));

        client.Disconnect();
        await client.SendAsync("42[\"late\"]");
        // After Disconnect, the late send neither raises MessageSent nor adds to the list.
        Assert.Equal(new object[] { "42[\"hello\"]" }, sent);
    }
}
