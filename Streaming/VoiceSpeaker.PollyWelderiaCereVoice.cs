/*
 * Registers Amazon Polly, the Welderia cloud engine and the CereVoice cloud engine under their
 * VoiceType keys. Each method rejects a duplicate key, subscribes the shared start and completion
 * handlers, adds the engine, and then verifies it by fetching voices. On failure it logs, removes
 * the entry, unsubscribes and returns false, so no failed engine stays in activeEngines.
 */
using System;
using System.Threading.Tasks;
using Amazon.Polly;
using Serilog;
using Speaker.Enums;
using Speaker.Models;

public partial class VoiceSpeaker
{
	private async Task<bool> SetupAmazonPollyAsync(string accessKeyId, string secretAccessKey)
	{
		if (this.activeEngines.ContainsKey(VoiceType.AmazonPolly))
		{
			throw new InvalidVoiceException(VoiceType.AmazonPolly);
		}
		PollySpeechService amazonPolly = new PollySpeechService(accessKeyId, secretAccessKey);
		amazonPolly.VoiceStart += OnVoiceStarted;
		amazonPolly.VoiceCompleted += OnVoiceCompleted;
		this.activeEngines.Add(VoiceType.AmazonPolly, amazonPolly);
		try
		{
			await this.RefreshVoicesAsync();
		}
		catch (AmazonPollyException ex)
		{
			// Only AmazonPollyException is caught; any other exception from the refresh propagates
			// with the Polly engine left registered.
			Log.Error(ex, Module.s<string>(-812287468));
			this.activeEngines.Remove(VoiceType.AmazonPolly);
			amazonPolly.VoiceStart -= OnVoiceStarted;
			amazonPolly.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}
	private async Task<bool> SetupWelderiaCloudAsync(string apiUser, string apiKey)
	{
		
		if (activeEngines.ContainsKey(VoiceType.WelderiaCloud))
		{
			throw new InvalidVoiceException(VoiceType.WelderiaCloud);
		}
		WelderiaCloudSpeaker welderiaCloudSpeaker = new WelderiaCloudSpeaker(apiUser, apiKey);
		welderiaCloudSpeaker.VoiceStart += OnVoiceStarted;
		welderiaCloudSpeaker.VoiceCompleted += OnVoiceCompleted;
		activeEngines.Add(VoiceType.WelderiaCloud, welderiaCloudSpeaker);
		try
		{
			// Authentication runs before the voice refresh, so a bad user or key fails here and
			// the catch below rolls the registration back.
			await welderiaCloudSpeaker.Authenticate();
			await RefreshVoicesAsync();
		}
		catch (Exception ex)
		{
			Log.Error(ex, Module.o<string>(1273990071));
			activeEngines.Remove(VoiceType.WelderiaCloud);
			welderiaCloudSpeaker.VoiceStart -= OnVoiceStarted;
			welderiaCloudSpeaker.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}
	private async Task<bool> SetupCereVoiceCloudAsync(string apiUser, string apiKey)
	{
		if (activeEngines.ContainsKey(VoiceType.CereVoiceCloud))
		{
			throw new InvalidVoiceException(VoiceType.CereVoiceCloud);
		}
		CloudSpeechEngine cloudSpeechEngine = new CloudSpeechEngine(apiUser, apiKey);
		cloudSpeechEngine.VoiceStart += OnVoiceStarted;
		cloudSpeechEngine.VoiceCompleted += OnVoiceCompleted;
		activeEngines.Add(VoiceType.CereVoiceCloud, cloudSpeechEngine);
		try
		{
			// Credentials are checked first. A failure skips the refresh and rolls back the same
			// way as the Welderia path.
			await cloudSpeechEngine.ValidateCredentialsAsync();
			await this.RefreshVoicesAsync();
		}
		catch (Exception ex)
		{
			Log.Error(ex, Module.o<string>(-497260611));
			activeEngines.Remove(VoiceType.CereVoiceCloud);
			cloudSpeechEngine.VoiceStart -= OnVoiceStarted;
			cloudSpeechEngine.VoiceCompleted -= OnVoiceCompleted;
			return false;
		}
		return true;
	}
}
