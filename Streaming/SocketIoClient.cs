/*
 * Keeps one WebSocket connection to a Socket.IO endpoint and turns the packets it receives into
 * typed events. TryConnectAsync opens the socket and starts two tasks. ReadSocketAsync joins
 * frames, splits them into lines and writes them to an unbounded channel. ReceiveLoopAsync is that
 * channel's single reader and hands each line to ProcessPacketAsync. An engine Open packet starts
 * a ping timer that sends through SendAsync, and Socket.IO events are routed by their "for" and
 * "type" fields. When the socket closes, OnSocketClosed stops the timer and completes the channel,
 * which ends the receive loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public class SocketIoClient
{
	public const string SocketUrl = "wss://sockets.streamlabs.com/socket.io/";

	/// <summary>
	/// Makes sends run one at a time, so sends from the ping timer and from callers never overlap,
	/// because a ClientWebSocket allows only one send in progress.
	/// </summary>
	private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);

	/// <summary>
	/// Makes TryConnectAsync calls run one after another, so two connects can't both replace
	/// socket, socketTask and the channel.
	/// </summary>
	private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1);

	private readonly object syncRoot = new object();

	private string query;

	/// <summary>
	/// Created again on each connect and completed when its socket closes. OnSocketMessage and
	/// EnqueueMessage write to it, and only ReceiveLoopAsync reads it.
	/// </summary>
	private Channel<string> messageChannel;

	private ClientWebSocket socket;

	/// <summary>
	/// The current socket's read task. TryConnectAsync awaits it before opening a new socket.
	/// </summary>
	private Task socketTask;

	private System.Timers.Timer pingTimer;

	/// <summary>
	/// Uses the STREAMLABS_SOCKET_URL environment variable when it is set, else SocketUrl, and
	/// appends the query from SetQuery as it stands. For example, a query of "?a=1" gives SocketUrl
	/// followed by "?a=1".
	/// </summary>
	private string Endpoint
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return (Environment.GetEnvironmentVariable("STREAMLABS_SOCKET_URL") ?? SocketUrl) + query;
		}
	}

	public bool IsAlive
	{
		get
		{
			// Reads the field once, so a close on another thread that nulls socket can't fall
			// between the null check and the state check.
			WebSocket current = socket;
			if (current == null)
			{
				return false;
			}
			return current.State == WebSocketState.Open;
		}
	}

	public event EventHandler<string> RawEventReceived;

	public event EventHandler<object> MessageSent;

	public event EventHandler<string> Connected;

	public event EventHandler<WebSocketCloseStatus> Disconnected;

	public event EventHandler Opened;

	public event EventHandler Failed;

	public event EventHandler<LinkingOpenedArgs> LinkingOpened;

	public event EventHandler<LinkingOpenedByMultistreamArgs> LinkingOpenedByMultistream;

	public event EventHandler<MultistreamChatSentArgs> MultistreamChatSent;

	/// <summary>
	/// Set this before TryConnectAsync, because Endpoint reads it when the connection is made.
	/// </summary>
	public void SetQuery(string value)
	{
		query = value;
	}

	/// <summary>
	/// Runs on a timer thread and sends the Ping engine type as its number in text. SendAsync
	/// catches send errors itself.
	/// </summary>
	private async void OnPingTimerElapsed(object sender, ElapsedEventArgs e)
	{
		await SendAsync(((int)EnginePacketType.Ping).ToString());
	}

	public async Task SendAsync(string message)
	{
		// A message for a socket that isn't open is logged and dropped, not queued.
		if (!IsAlive)
		{
			Log.Error<string>("Websocket Send Failure: " + message, message);
			return;
		}
		Log.Verbose("Sending Message: " + message);
		await sendLock.WaitAsync();
		try
		{
			try
			{
				// A close can null the field after the IsAlive check. The null-conditional then
				// skips the send.
				await (socket?.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None) ?? Task.CompletedTask);
				MessageSent?.Invoke(this, message);
			}
			catch (Exception ex) when (ex is WebSocketException || ex is InvalidOperationException)
			{
				// Send errors from a socket closing underneath are logged and swallowed, and
				// MessageSent is not raised for them.
				Log.Debug("Socket Error: " + ex.Message);
			}
		}
		finally
		{
			sendLock.Release();
		}
	}

	public async Task<bool> TryConnectAsync()
	{
		await connectLock.WaitAsync();
		try
		{
			try
			{
				if (IsAlive)
				{
					socket?.Dispose();
					socket = null;
				}
				else
				{
					Log.Debug("Quametor Was Here For Budy, Smoke That Budy One last Time");
				}
				// The previous socket's close has been handled before a new one is set up.
				await (socketTask ?? Task.CompletedTask);
				// Needs a new channel because the old one was completed when its socket closed.
				// SingleReader matches the one ReceiveLoopAsync.
				messageChannel = Channel.CreateUnbounded<string>(new UnboundedChannelOptions
				{
					SingleReader = true
				});
				socket = new ClientWebSocket();
				try
				{
					await socket.ConnectAsync(new Uri(Endpoint), CancellationToken.None);
				}
				catch (WebSocketException)
				{
					// A socket that can't be opened is closed unclean.
					OnSocketClosed(false);
					return false;
				}
				OnSocketOpened(this, EventArgs.Empty);
				// Passes the new socket as an argument, so the read task keeps its own socket even
				// after the field is reset.
				socketTask = Task.Run(() => ReadSocketAsync(socket));
				// Not awaited. The loop ends when OnSocketClosed completes this channel.
				_ = Task.Run(ReceiveLoopAsync);
				return IsAlive;
			}
			catch (WebSocketException ex)
			{
				// A failure that wraps a WebException raises Failed and returns false, leaving
				// socket and timer as they are.
				if (ex.InnerException is WebException webException)
				{
					HttpWebResponse response = (HttpWebResponse)webException.Response;
					Failed?.Invoke(this, EventArgs.Empty);
					return false;
				}
				// Any other WebSocketException clears socket, timer and channel, then rethrows to
				// the caller.
				socket?.Dispose();
				socket = null;
				if (pingTimer != null)
				{
					pingTimer.Elapsed -= OnPingTimerElapsed;
					pingTimer.Stop();
					pingTimer = null;
				}
				messageChannel?.Writer.Complete();
				throw;
			}
		}
		finally
		{
			connectLock.Release();
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void Disconnect()
	{
		// Sends only our close frame and blocks until it is sent, ignoring any error. The server's
		// reply reaches ReadSocketAsync, which runs the close handling.
		if (socket != null)
		{
			try
			{
				socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Client Disconnect", CancellationToken.None).Wait();
			}
			catch
			{
			}
		}
	}

	private void OnSocketOpened(object sender, EventArgs e)
	{
		Opened?.Invoke(this, EventArgs.Empty);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnSocketClosed(bool wasClean)
	{
		if (pingTimer != null)
		{
			pingTimer.Elapsed -= OnPingTimerElapsed;
			pingTimer.Stop();
			pingTimer = null;
		}
		messageChannel.Writer.Complete();
		socket = null;
		Log.Debug("Client Disconnected");
		RaiseDisconnected(wasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnSocketError(string message)
	{
		Log.Debug("Websocket Error: " + message + "\r\n");
		Failed?.Invoke(this, EventArgs.Empty);
	}

	// Reads the socket's frames until it closes: each whole text or binary frame goes to OnSocketMessage,
	// a close frame is answered; the close, clean or not, and any error go to the handlers below.
	private async Task ReadSocketAsync(ClientWebSocket current)
	{
		// Messages larger than the buffer arrive over several receives, and frame collects them
		// until EndOfMessage. For example, a 20000-byte message takes receives of 8192, 8192 and
		// 3616 bytes.
		byte[] buffer = new byte[8192];
		MemoryStream frame = new MemoryStream();
		try
		{
			while (true)
			{
				WebSocketReceiveResult result = await current.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					try
					{
						if (current.State == WebSocketState.CloseReceived)
						{
							await current.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						}
					}
					catch (WebSocketException)
					{
						// A close of ours (Disconnect) crossed the server's: the handshake is complete all the same.
					}
					// Closed means close frames went both ways. Any other state counts as an
					// unclean close.
					OnSocketClosed(current.State == WebSocketState.Closed);
					return;
				}
				frame.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					OnSocketMessage(result.MessageType, frame.ToArray());
					// Resets the stream's length instead of creating a new stream, so its buffer
					// is reused for the next message.
					frame.SetLength(0);
				}
			}
		}
		catch (Exception ex)
		{
			// Any receive error raises Failed first and is then handled as an unclean close.
			OnSocketError(ex.Message);
			OnSocketClosed(false);
		}
		finally
		{
			current.Dispose();
		}
	}

	private void OnSocketMessage(WebSocketMessageType messageType, byte[] data)
	{
		string[] lines = null;
		int index = 0;
		string text = string.Empty;
		if (messageType == WebSocketMessageType.Text)
		{
			text = Encoding.UTF8.GetString(data);
		}
		else if (messageType == WebSocketMessageType.Binary)
		{
			text = Encoding.UTF8.GetString(data);
		}
		// One frame may carry several packets separated by Environment.NewLine, which is "\r\n" on
		// Windows and "\n" elsewhere. Empty pieces are dropped.
		lines = text.Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		for (index = 0; index < lines.Length; index++)
		{
			string line = lines[index];
			if (line.Length > 0)
			{
				messageChannel.Writer.TryWrite(line);
			}
		}
	}

	/// <summary>
	/// Injects a packet as if it came from the socket. It needs a prior TryConnectAsync to create
	/// the channel, and after a close the completed channel refuses the write.
	/// </summary>
	public void EnqueueMessage(string message)
	{
		messageChannel.Writer.TryWrite(message);
	}

	private async Task ReceiveLoopAsync()
	{
		// WaitToReadAsync returns false only once the channel is completed and empty, which ends
		// the loop.
		while (await messageChannel.Reader.WaitToReadAsync())
		{
			while (messageChannel.Reader.TryRead(out string message))
			{
				Log.Verbose("Processing Message: " + message);
				// A packet that fails is logged and skipped, so one bad packet doesn't stop the
				// loop.
				try
				{
					await ProcessPacketAsync(message).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Socket message not handled: {Message}", message);
				}
			}
		}
	}

	public async Task ProcessPacketAsync(string packetText)
	{
		// Only the first character is read as the engine type, so just single-digit types work. A
		// non-digit throws FormatException, which ReceiveLoopAsync logs.
		EnginePacketType packetType = (EnginePacketType)Convert.ToInt32(packetText.Substring(0, 1));
		switch (packetType)
		{
		case EnginePacketType.Open:
		{
			string handshakeText = packetText.Substring(1);
			JObject handshake = JObject.Parse(handshakeText);
			pingTimer = new System.Timers.Timer();
			pingTimer.Elapsed += OnPingTimerElapsed;
			// Takes pingInterval from the handshake when present, else 25000 ms.
			pingTimer.Interval = handshake?.SelectToken("pingInterval")?.Value<int>() ?? 25000;
			pingTimer.Start();
			break;
		}
		case EnginePacketType.Message:
			switch ((SocketPacketType)Convert.ToInt32(packetText.Substring(1, 1)))
			{
			case SocketPacketType.Connected:
				Connected?.Invoke(this, "Connected");
				break;
			case SocketPacketType.Disconnected:
				Disconnect();
				break;
			case SocketPacketType.Event:
			{
				// Everything after the two type characters should be a JSON array of the event
				// name and its body.
				string payload = packetText.Substring(2);
				RawEventReceived?.Invoke(this, payload);
				JArray array = JArray.Parse(payload);
				JToken nameToken = array[0];
				JToken body = array[1];
				// Events with no name or no body are dropped.
				if (JsonExtensions.IsNullOrEmpty(body) || JsonExtensions.IsNullOrEmpty(nameToken))
				{
					break;
				}
				string eventName = nameToken.Value<string>().ToLowerInvariant();
				if (eventName != "event")
				{
					Console.WriteLine("Unknown socket event: " + eventName);
					break;
				}
				JToken sourceToken = body["for"];
				// An event without "for" is routed as "unknown" and only logged.
				string source = sourceToken?.Value<string>().ToLowerInvariant() ?? "unknown";
				JToken typeToken = body["type"];
				JToken message = body["message"];
				if (JsonExtensions.IsNullOrEmpty(typeToken))
				{
					break;
				}
				string eventType = typeToken.Value<string>().ToLowerInvariant();
				if (source == "streamlabs")
				{
					HandleStreamlabsEvent(eventType, message);
				}
				else if (source == "external")
				{
					HandleExternalEvent(eventType, message);
				}
				else if (source == "other")
				{
					HandleUnmatchedEvent(eventType, message);
				}
				else
				{
					Log.Debug(string.Format("Streamlabs Frame UNKNOWN Source Event: \"{0}\" {1}", eventType, message));
				}
				break;
			}
			}
			break;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void HandleStreamlabsEvent(string eventType, JToken payload)
	{
		if (eventType == "linking_opened")
		{
			Log.Debug("Streamlabs Frame Event: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
			// The message is read as a JSON array, and each element raises LinkingOpened once, in
			// order.
			List<LinkingOpenedPacket> packets = JsonConvert.DeserializeObject<List<LinkingOpenedPacket>>(payload.ToString());
			foreach (LinkingOpenedPacket packet in packets)
			{
				LinkingOpened?.Invoke(this, new LinkingOpenedArgs(packet));
			}
			return;
		}
		if (eventType == "linking_opened_by_multistream")
		{
			Log.Debug("Streamlabs Frame Event: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
			// Works the same way as linking_opened, but with the multistream packet type and
			// event.
			List<LinkingOpenedByMultistreamPacket> packets = JsonConvert.DeserializeObject<List<LinkingOpenedByMultistreamPacket>>(payload.ToString());
			foreach (LinkingOpenedByMultistreamPacket packet in packets)
			{
				LinkingOpenedByMultistream?.Invoke(this, new LinkingOpenedByMultistreamArgs(packet));
			}
			return;
		}
		Log.Debug("Streamlabs Frame UNHANDLED Event: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void HandleExternalEvent(string eventType, JToken payload)
	{
		if (eventType == "multistream_chat_send")
		{
			Log.Debug("Streamlabs Frame EventExternal: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
			// Each element of the message array raises MultistreamChatSent once, in order.
			List<MultistreamChatPacket> packets = JsonConvert.DeserializeObject<List<MultistreamChatPacket>>(payload.ToString());
			foreach (MultistreamChatPacket packet in packets)
			{
				MultistreamChatSent?.Invoke(this, new MultistreamChatSentArgs(packet));
			}
			return;
		}
		Log.Debug("Streamlabs Frame UNHANDLED EventExternal: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void HandleUnmatchedEvent(string eventType, JToken payload)
	{
		// Events whose source is "other" are only logged.
		Log.Debug("Streamlabs Frame UNHANDLED VALID Event: \"" + eventType + "\" " + payload.ToString(Formatting.None) + ".\r\n");
	}

	public void RaiseConnected(string message)
	{
		// Lets callers raise Connected with their own text, as ProcessPacketAsync does with
		// "Connected".
		Connected?.Invoke(this, message);
	}

	private void RaiseDisconnected(WebSocketCloseStatus? status)
	{
		// A null status becomes the enum's default value.
		Disconnected?.Invoke(this, status.GetValueOrDefault());
	}
}
