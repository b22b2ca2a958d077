/*
 * Checks the PubSub WebSocket client's connection life cycle against one local PubSub server that
 * is created lazily and shared by every test in the collection. Creating the server sets
 * TWITCH_PUBSUB_URL, so helpers touch Server.Value before any client is built. RawMessages gives
 * tests an ordered, time-limited view of each message the receive loop takes; the routing tests
 * reuse it along with ConnectAsync and Wait. The last two tests check the equality rules of IntKey
 * and ParticipantUser.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Stubs.PubSub;
using Xunit;

// The PubSub tests share one stand-in server and the process-wide TWITCH_PUBSUB_URL: they run one after another.
[CollectionDefinition("PubSub")]
public class PubSubCollection { }

[Collection("PubSub")]
public class PubSubTests
{
    /// <summary>
    /// The server is built on first use, and setting the variable at that moment means a client
    /// created afterwards points at this server.
    /// </summary>
    internal static readonly Lazy<PubSubServer> Server = new(() =>
    {
        var server = new PubSubServer();
        Environment.SetEnvironmentVariable("TWITCH_PUBSUB_URL", server.Url);
        return server;
    });

    /// <summary>
    /// Upper bound for each wait on a raw message or an event.
    /// </summary>
    internal static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    internal static async Task<WebSocketClient> ConnectAsync()
    {
        // Forces the server and its URL variable into being before the client is constructed.
        _ = Server.Value;
        var client = new WebSocketClient();
        Assert.True(await client.ConnectAsync());
        return client;
    }

    /// <summary>The raw messages (every one the receive loop takes) as they arrive.</summary>
    internal static Func<Func<JObject, bool>, Task<JObject>> RawMessages(WebSocketClient client)
    {
        // Messages are buffered from the moment this is called, so callers set it up before
        // sending anything to avoid missing replies.
        var received = new System.Collections.Concurrent.BlockingCollection<JObject>();
        client.MessageReceived += (_, message) => received.Add((JObject)message);
        // Each call takes buffered messages in arrival order and throws away the ones that don't
        // match, so a later call sees only what came after the last match.
        return match => Task.Run(() =>
        {
            // TryTake waits up to Wait for each next message; if none arrives in that time, the
            // search ends in a TimeoutException.
            while (received.TryTake(out var message, Wait))
                if (match(message))
                    return message;
            throw new TimeoutException();
        });
    }

    /// <summary>
    /// Calls a parameterless non-public instance method by name and casts what it returns.
    /// </summary>
    private static T Private<T>(WebSocketClient client, string name) =>
        (T)typeof(WebSocketClient).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, null);

    [Fact]
    public async Task ConnectsAndListensToTheAddedTopicsWithTheToken()
    {
        _ = Server.Value;
        var client = new WebSocketClient();
        var opened = new TaskCompletionSource();
        client.SocketOpened += (_, _) => opened.TrySetResult();
        Assert.True(await client.ConnectAsync());
        // SocketOpened has to fire within Wait of the connect, and IsListening is true by then.
        await opened.Task.WaitAsync(Wait);
        Assert.True(client.IsListening);
        Assert.Equal(Server.Value.Url, client.Endpoint);

        var raw = RawMessages(client);
        // Four topics are added for channel 101 and then sent in one listen request together with
        // the token.
        client.AddRaidEntry("101");
        client.AddBitsEntry("101");
        client.AddCommunityPointsEntry("101");
        client.AddWhispersEntry("101");
        client.BuildAndSendPayload("token");
        var response = await raw(m => (string)m["type"] == "RESPONSE");
        // An empty error string in the RESPONSE means the listen was accepted.
        Assert.Equal("", (string)response["error"]);

        // Push returns the number of connections listening on a topic: 1 for each added topic, and
        // 0 for following.101, which was never added.
        Assert.Equal(1, Server.Value.Push("raid.101", "{}"));
        Assert.Equal(1, Server.Value.Push("channel-bits-events-v2.101", "{}"));
        Assert.Equal(1, Server.Value.Push("community-points-channel-v1.101", "{}"));
        Assert.Equal(1, Server.Value.Push("whispers.101", "{}"));
        Assert.Equal(0, Server.Value.Push("following.101", "{}"));
        // The first MESSAGE is the raid one because it was pushed first.
        var pushed = await raw(m => (string)m["type"] == "MESSAGE");
        Assert.Equal("raid.101", (string)pushed["data"]["topic"]);
        client.CloseSocket();
    }

    [Fact]
    public async Task ListenWithoutTokenIsAnsweredWithAnErrorThatRaisesFailed()
    {
        var client = await ConnectAsync();
        var failed = new TaskCompletionSource<Exception>();
        client.Failed += (_, e) => failed.TrySetResult(e);
        var raw = RawMessages(client);
        client.AddSubscriptionsEntry("102");
        // An empty token makes the server reject the listen with ERR_BADAUTH, and the client also
        // raises Failed with that text as the exception message.
        client.BuildAndSendPayload("");
        var response = await raw(m => (string)m["type"] == "RESPONSE");
        Assert.Equal("ERR_BADAUTH", (string)response["error"]);
        Assert.Equal("ERR_BADAUTH", (await failed.Task.WaitAsync(Wait)).Message);
        // 0 confirms that the rejected topic was never registered.
        Assert.Equal(0, Server.Value.Push("channel-subscribe-events-v1.102", "{}"));
        client.CloseSocket();
    }

    [Fact]
    public async Task PingIsAnsweredWithPong()
    {
        var client = await ConnectAsync();
        // PingAsync is private, so it is called through reflection; true means a PONG came back,
        // and the socket stays open.
        Assert.True(await Private<Task<bool>>(client, "PingAsync"));
        Assert.True(client.IsSocketOpen);
        client.CloseSocket();
    }

    [Fact]
    public async Task HeartbeatClosesTheSocketWhenNoPongComes()
    {
        var client = await ConnectAsync();
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.Closed += (_, status) => closed.TrySetResult(status);
        // Silent makes the shared server stop answering, so no PONG arrives.
        Server.Value.Silent = true;
        try
        {
            // Thirty seconds without a message make the heartbeat ping; the wait for its PONG runs out.
            typeof(WebSocketClient).GetField("lastMessageAt", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(client, DateTime.Now.AddMinutes(-1));
            // A wider limit than Wait, since the close comes only after the heartbeat's wait for a
            // PONG runs out.
            Assert.Equal(WebSocketCloseStatus.NormalClosure, await closed.Task.WaitAsync(TimeSpan.FromSeconds(15)));
            Assert.False(client.IsListening);
            Assert.False(client.IsSocketOpen);
        }
        finally
        {
            // Reset in finally because the later tests share the server and expect it to answer.
            Server.Value.Silent = false;
        }
    }

    [Fact]
    public async Task CloseSocketRaisesClosedAndEndsTheReceiveLoop()
    {
        var client = await ConnectAsync();
        var closed = new TaskCompletionSource<WebSocketCloseStatus>();
        client.Closed += (_, status) => closed.TrySetResult(status);
        client.CloseSocket();
        Assert.Equal(WebSocketCloseStatus.NormalClosure, await closed.Task.WaitAsync(Wait));
        Assert.False(client.IsListening);
        // The same client can connect again after it has been closed.
        Assert.True(await client.ConnectAsync());
        client.CloseSocket();
    }

    [Fact]
    public async Task RefusedConnectionRaisesFailedAndAnswersFalse()
    {
        _ = Server.Value;
        // Binding port 0 gets a free port from the OS; stopping the listener right away leaves
        // nothing there, so the connection is refused.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        WebSocketClient client;
        try
        {
            // The URL is switched only while the client is constructed, so the client has to read
            // it at that point; the finally restores it for the tests that follow.
            Environment.SetEnvironmentVariable("TWITCH_PUBSUB_URL", $"wss://127.0.0.1:{port}");
            client = new WebSocketClient();
        }
        finally
        {
            Environment.SetEnvironmentVariable("TWITCH_PUBSUB_URL", Server.Value.Url);
        }
        var failed = new TaskCompletionSource<Exception>();
        client.Failed += (_, e) => failed.TrySetResult(e);
        // A refused connection returns false and raises Failed, and the client does not start
        // listening.
        Assert.False(await client.ConnectAsync());
        await failed.Task.WaitAsync(Wait);
        Assert.False(client.IsListening);
    }

    [Fact]
    public async Task EnqueuedJsonReachesTheReceiveLoopAsARawMessage()
    {
        var client = await ConnectAsync();
        var raw = RawMessages(client);
        // The inner message is itself escaped JSON, the form the server uses for data.message.
        client.EnqueueJsonText("{\"type\":\"MESSAGE\",\"data\":{\"topic\":\"video-playback-by-id.1\",\"message\":\"{\\\"type\\\":\\\"viewcount\\\",\\\"viewers\\\":3}\"}}");
        var message = await raw(m => (string)m["type"] == "MESSAGE");
        Assert.Equal("video-playback-by-id.1", (string)message["data"]["topic"]);
        client.CloseSocket();
    }

    [Fact]
    public void IntKeyEqualityGoesByValueAndHandlesNullsAndOtherTypes()
    {
        var key = new IntKey { Value = 7 };
        // Two separate instances with the same Value compare equal and share a hash code.
        Assert.True(key == new IntKey { Value = 7 });
        Assert.Equal(key.GetHashCode(), new IntKey { Value = 7 }.GetHashCode());
        Assert.True(key != new IntKey { Value = 8 });
        Assert.False(key == null);
        Assert.False(null == key);
        Assert.True((IntKey)null == null);
        // A boxed int with the same number is not equal, and neither is a subclass instance with
        // the same Value, so Equals requires the exact same type.
        Assert.False(key.Equals((object)7));
        Assert.False(key.Equals(new DerivedKey { Value = 7 }));
        // ToString gives the bare number.
        Assert.Equal("7", key.ToString());
    }

    /// <summary>
    /// Exists only to check that equality rejects a derived type.
    /// </summary>
    private class DerivedKey : IntKey { }

    [Fact]
    public void ParticipantUserEqualityGoesByIdAndHandlesNullsAndOtherTypes()
    {
        var user = new ParticipantUser { Id = "1", Login = "one", DisplayName = "One" };
        // Equality goes by Id alone: a different display name and a missing login still compare
        // equal.
        Assert.True(user == new ParticipantUser { Id = "1", DisplayName = "Other" });
        // The HashSet keeps only one entry, so GetHashCode also goes by Id.
        Assert.Single(new HashSet<ParticipantUser> { user, new ParticipantUser { Id = "1" } });
        Assert.False(user == new ParticipantUser { Id = "2" });
        Assert.False(user == null);
        Assert.True((ParticipantUser)null == null);
        // A string equal to the Id still does not count as equal.
        Assert.False(user.Equals("1"));
        // ToString gives the DisplayName.
        Assert.Equal("One", user.ToString());
    }
}
