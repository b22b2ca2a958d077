/*
 * Tests StreamElementsClient's token refresh, sign-in, sending and handling of Socket.IO text
 * frames. Each test builds a fresh client through Client and subscribes its handlers before the
 * call under test, so the handlers see every event that call raises. Three tests reach private
 * members by reflection: _pingTimer, _messageChannel and ProcessQueueAsync. Renaming those members
 * breaks these tests at run time, not at compile time.
 */
using System.Reflection;
using Xunit;

public class StreamElementsTests
{
    /// <summary>
    /// Every client gets the same jwt and scope list, so a test varies only the OAuthToken it
    /// starts from.
    /// </summary>
    private static StreamElementsClient Client(OAuthToken tokens) =>
        new StreamElementsClient("jwt", new List<string> { Scopes.ChannelRead }, tokens);

    /// <summary>
    /// Now is in Unix seconds, the unit these tests give OAuthToken.Expiry. Now - 10 is a token
    /// that expired ten seconds ago, and Now + 3600 is one valid for another hour.
    /// </summary>
    private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [Fact]
    public async Task GetTokenAsyncRefreshesOnlyAnExpiredToken()
    {
        // The expiry lies in the past, so the first GetTokenAsync must refresh the token.
        var client = Client(new OAuthToken { Access = "a1", Refresh = "r1", Expiry = Now - 10 });
        var changed = new List<OAuthToken>();
        client.TokenChanged += (_, token) => changed.Add(token);

        var fresh = await client.GetTokenAsync();
        Assert.True(fresh.ExpiresAt > DateTimeOffset.Now);
        // The refreshed token keeps the refresh token r1. The second call returns the very same
        // instance, so it did not refresh again. TokenChanged fired once, with that instance.
        Assert.Equal("r1", fresh.Refresh);
        Assert.Same(fresh, await client.GetTokenAsync());
        Assert.Equal(new[] { fresh }, changed);
    }

    [Fact]
    public async Task SignInUsesTheTokensTheClientWasBuiltWith()
    {
        // No Expiry is set here; sign-in has to work from the access token alone.
        var client = Client(new OAuthToken { Access = "a1", Refresh = "r1" });
        OAuthToken changed = null;
        client.TokenChanged += (_, token) => changed = token;

        Assert.True(await client.EnsureConnectedAsync());
        // Signing in raises TokenChanged with the access token the client was built with.
        Assert.Equal("a1", changed.Access);

        // A client with an empty token must fail sign-in and raise exactly one log event, flagged
        // as an error.
        var refused = Client(new OAuthToken());
        var logs = new List<LogEventArgs>();
        refused.Log += (_, e) => logs.Add(e);
        Assert.False(await refused.EnsureConnectedAsync());
        Assert.True(Assert.Single(logs).IsError);
    }

    [Fact]
    public async Task RefreshAfterResetStateIsRefusedWithALogEvent()
    {
        var client = Client(new OAuthToken { Access = "a1", Refresh = "r1", Expiry = Now + 3600 });
        var logs = new List<LogEventArgs>();
        var changed = 0;
        client.Log += (_, e) => logs.Add(e);
        client.TokenChanged += (_, _) => changed++;

        client.ResetState();
        // After ResetState the token is gone: both fields come back null, one error is logged, and
        // TokenChanged never fires.
        var token = await client.GetTokenAsync();

        Assert.Null(token.Access);
        Assert.Null(token.Refresh);
        Assert.True(Assert.Single(logs).IsError);
        Assert.Equal(0, changed);
    }

    [Fact]
    public async Task SendWhileNotConnectedIsRefused()
    {
        // This client has an access token and an auth token but has never connected.
        var client = Client(new OAuthToken { Access = "a1", AuthToken = "t" });
        var sent = 0;
        client.MessageSent += (_, _) => sent++;

        await client.SendTextAsync("42[\"x\"]");
        await client.StartAsync();

        // After both calls the client still reports not connected, and MessageSent never fired.
        Assert.False(client.IsConnected);
        Assert.Equal(0, sent);
    }

    [Fact]
    public async Task HandleIncomingAsyncTakesSocketIoFrames()
    {
        var client = Client(new OAuthToken());
        var connected = 0;
        var texts = new List<string>();
        client.Connected += (_, _) => connected++;
        client.TextReceived += (_, text) => texts.Add(text);

        await client.HandleIncomingAsync("0{\"sid\":\"s\",\"pingInterval\":100}");
        // The open frame carries pingInterval 100, yet the private timer is expected at 25000. The
        // test stops the timer first so it cannot fire while the test runs.
        var timer = (System.Timers.Timer)typeof(StreamElementsClient).GetField("_pingTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        timer.Stop();
        Assert.Equal(25000, timer.Interval);

        await client.HandleIncomingAsync("40");
        await client.HandleIncomingAsync("41");
        // A "40" followed by a "41" raises Connected exactly once.
        Assert.Equal(1, connected);

        // Console.Out is process-wide, so the finally block restores it even if a call throws.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            await client.HandleIncomingAsync("42[\"no-such-event\",{\"a\":1}]");
            await client.HandleIncomingAsync("42[\"empty-event\",{}]");
        }
        finally
        {
            Console.SetOut(console);
        }
        // An unknown event name is written to the console, but an event whose payload is an empty
        // object is not. Both "42" frames still reach TextReceived.
        Assert.Contains("no-such-event", output.ToString());
        Assert.DoesNotContain("empty-event", output.ToString());
        Assert.Equal(2, texts.Count);
    }

    [Fact]
    public async Task AFrameThatFailsLeavesTheQueueRunning()
    {
        var client = Client(new OAuthToken());
        var connected = new TaskCompletionSource();
        client.Connected += (_, _) => connected.TrySetResult();
        // The queue as ConnectAsync starts it once the socket is open.
        typeof(StreamElementsClient).GetField("_messageChannel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, System.Threading.Channels.Channel.CreateUnbounded<string>());
        // The returned task is discarded; the queue loop keeps running in the background for the
        // rest of the test.
        _ = (Task)typeof(StreamElementsClient).GetMethod("ProcessQueueAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, null);

        // An event array holding only a name is queued ahead of "40". Connected must still arrive
        // within ten seconds, or WaitAsync throws TimeoutException and the test fails.
        client.EnqueueMessage("42[\"short\"]");
        client.EnqueueMessage("40");
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }
}
