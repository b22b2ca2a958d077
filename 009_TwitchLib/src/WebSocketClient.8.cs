using System;
using System.Threading;
using System.Threading.Tasks;

public partial class WebSocketClient
{
	private async Task HeartbeatLoop()
	{
		CancellationToken cancellationToken = _6pHHdutnZjP2mpiXKXG5EyIOWJE.Token;
		connectedAt = Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ();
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
			if (Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ() > connectedAt.AddMinutes(3.0))
			{
				if (!await _l6aw4XlAcSYaVHiqAz4RD1zOahU())
				{
					CloseSocket();
					return;
				}
				connectedAt = Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ();
			}
			else if (Clock._aNAb7tbg37x6SwQ5qPPhGocZVzZ() > lastMessageAt.AddSeconds(30.0))
			{
				if (!await _l6aw4XlAcSYaVHiqAz4RD1zOahU())
				{
					CloseSocket();
					return;
				}
			}
		}
	}

	private async Task<bool> ConnectAttempt()
	{
		if (!_TFOdiQ12ghqhVkO1aKciEfTJahw)
		{
			return true;
		}
		_MzkJmcAbAj4YKU3sAXoneUMA5AO = new TaskCompletionSource<bool>();
		await _CuCa1aiioOw9NKX2sRzh4s64pps();
		using (CancellationTokenSource cancelSource = new CancellationTokenSource())
		{
			Task<bool> waitTask = _MzkJmcAbAj4YKU3sAXoneUMA5AO.Task;
			Task completed = await Task.WhenAny(waitTask, Task.Delay(5000, cancelSource.Token));
			if (completed != waitTask)
			{
				_4iCBy8leunJkNZWI3OBz2w61W8q.Debug(Module.o<string>(-1304882980));
				return false;
			}
			_4iCBy8leunJkNZWI3OBz2w61W8q.Verbose(Module.p<string>(-1360278118));
			cancelSource.Cancel();
			_MzkJmcAbAj4YKU3sAXoneUMA5AO = null;
		}
		return true;
	}
}
