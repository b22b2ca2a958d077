/*
 * Registers the TTS Monster, UberDuck and Watson engines. Each method rejects an existing key with
 * InvalidVoiceException, subscribes the shared voice handlers, adds the engine to activeEngines
 * and fetches voices. Any exception from the refresh is caught, so a failed engine is removed,
 * unsubscribed and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Speaker.Enums;
using Speaker.Models;

public partial class VoiceSpeaker
{
	public async Task<bool> AddTtsMonsterAsync(string? apiKey, string? apiSecret)
	{
		if (activeEngines.ContainsKey(Speaker.Enums.VoiceType.TtsMonster))
		{
			throw new InvalidVoiceException(Speaker.Enums.VoiceType.TtsMonster);
		}
		// apiKey and apiSecret may be null; StartTtsMonsterAsync always passes a null secret.
		TtsMonsterSpeaker engine = new TtsMonsterSpeaker(apiKey, apiSecret);
		engine.VoiceStart += OnVoiceStarted;
		engine.VoiceCompleted += OnVoiceCompleted;
		activeEngines.Add(Speaker.Enums.VoiceType.TtsMonster, engine);
		try
		{
			// The refresh queries every registered engine, so an exception from any of them lands
			// in this catch and removes TTS Monster.
			await RefreshVoicesAsync();
		}
		catch (Exception ex)
		{
			Log.Error(ex, Module.s<string>(1774634189));
			activeEngines.Remove(Speaker.Enums.VoiceType.TtsMonster);
			engine.VoiceStart -= OnVoiceStarted;
			engine.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}

	public async Task<bool> AddUberDuckAsync(string? apiKey, string? apiSecret, int minimumQuality)
	{
		if (activeEngines.ContainsKey(Speaker.Enums.VoiceType.UberDuck))
		{
			throw new InvalidVoiceException(Speaker.Enums.VoiceType.UberDuck);
		}
		// minimumQuality is passed to the provider unchanged, and nothing here checks its range.
		UberDuckProvider engine = new UberDuckProvider(apiKey, apiSecret, minimumQuality);
		engine.VoiceStart += OnVoiceStarted;
		engine.VoiceCompleted += OnVoiceCompleted;
		activeEngines.Add(Speaker.Enums.VoiceType.UberDuck, engine);
		try
		{
			await RefreshVoicesAsync();
		}
		catch (Exception ex)
		{
			Log.Error(ex, Module.r<string>(1872968330));
			activeEngines.Remove(Speaker.Enums.VoiceType.UberDuck);
			engine.VoiceStart -= OnVoiceStarted;
			engine.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}

	public async Task<bool> AddWatsonAsync(string? apiKey)
	{
		if (activeEngines.ContainsKey(Speaker.Enums.VoiceType.Watson))
		{
			throw new InvalidVoiceException(Speaker.Enums.VoiceType.Watson);
		}
		// Only an API key is taken. WatsonSpeechEngine's constructor stores it in the
		// TEXT_TO_SPEECH_APIKEY environment variable before it creates its service.
		WatsonSpeechEngine engine = new WatsonSpeechEngine(apiKey);
		engine.VoiceStart += OnVoiceStarted;
		engine.VoiceCompleted += OnVoiceCompleted;
		activeEngines.Add(Speaker.Enums.VoiceType.Watson, engine);
		try
		{
			await RefreshVoicesAsync();
		}
		catch (Exception ex)
		{
			Log.Error(ex, Module.q<string>(919138085));
			activeEngines.Remove(Speaker.Enums.VoiceType.Watson);
			engine.VoiceStart -= OnVoiceStarted;
			engine.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}
}
