/*
 * Keeps the connection alive: every five seconds the loop sends a ping once three minutes have
 * passed since connectedAt, or thirty seconds since lastMessageAt, and it closes the socket when
 * no reply comes. PingAsync sends the PING through OnHeartbeatElapsed and then waits up to five
 * seconds on pongSource, which ProcessMessage completes when a PONG arrives.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public partial class WebSocketClient
{
	private async Task HeartbeatLoop()
	{
		CancellationToken cancellationToken = cancellationSource.Token;
		connectedAt = Clock.GetNow();
		while (true)
		{
			try
			{
				await Task.Delay(5000, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (TaskCanceledException)
			{
				return;
			}
			if (socket == null || !socket.IsAlive || cancellationToken.IsCancellationRequested)
			{
				return;
			}
			if (Clock.GetNow() > connectedAt.AddMinutes(3.0))
			{
				if (!await PingAsync())
				{
					CloseSocket();
					return;
				}
				// Resetting connectedAt restarts the three-minute count, so the next forced ping
				// comes three minutes after this one succeeds.
				connectedAt = Clock.GetNow();
			}
			else if (Clock.GetNow() > lastMessageAt.AddSeconds(30.0))
			{
				if (!await PingAsync())
				{
					CloseSocket();
					return;
				}
			}
		}
	}

	private async Task<bool> PingAsync()
	{
		if (!IsListening)
		{
			return true;
		}
		pongSource = new TaskCompletionSource<bool>();
		OnHeartbeatElapsed(null, null);
		using (CancellationTokenSource cancelSource = new CancellationTokenSource())
		{
			Task<bool> waitTask = pongSource.Task;
			Task completed = await Task.WhenAny(waitTask, Task.Delay(5000, cancelSource.Token));
			if (completed != waitTask)
			{
				Logger.Debug(Module.o<string>(-1304882980));
				return false;
			}
			Logger.Verbose(Module.p<string>(-1360278118));
			cancelSource.Cancel();
			pongSource = null;
		}
		return true;
	}
}
