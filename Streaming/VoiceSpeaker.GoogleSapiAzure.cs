/*
 * Registers the Google, SAPI5 and Azure engines. Each start method refuses a type already in
 * activeEngines, wires the engine's start and completion events to the shared handlers, and adds
 * it. It then calls RefreshVoicesAsync as a live check. Google and Azure undo the registration and
 * return false when that check throws an exception they handle.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Serilog;
using Speaker.Enums;
using Speaker.Models;

public partial class VoiceSpeaker
{
    public async Task<bool> StartGoogleEngineAsync(string apiKey)
    {
        if (activeEngines.ContainsKey(VoiceType.Google))
        {
            throw new InvalidVoiceException(VoiceType.Google);
        }

        var playVoiceGoogle = new GoogleTtsProvider(apiKey);
        playVoiceGoogle.VoiceStart += OnVoiceStarted;
        playVoiceGoogle.VoiceCompleted += OnVoiceCompleted;
        // The engine must be in activeEngines before the refresh, because RefreshVoicesAsync only
        // queries registered engines.
        activeEngines.Add(VoiceType.Google, playVoiceGoogle);

        try
        {
            await RefreshVoicesAsync();
        }
        catch (RpcException ex)
        {
            // Only gRPC failures are handled here; any other exception leaves Google registered
            // and reaches the caller.
            Log.Error("Error checking google speech API: ");
            Log.Error(ex.Status.ToString());
            activeEngines.Remove(VoiceType.Google);
            playVoiceGoogle.VoiceStart -= OnVoiceStarted;
            playVoiceGoogle.VoiceCompleted -= OnVoiceCompleted;
            return false;
        }

        return true;
    }

    public async Task<bool> InitializeEngineAsync(VoiceType voiceType)
    {
        if (activeEngines.ContainsKey(voiceType))
        {
            throw new InvalidVoiceException(voiceType);
        }

        // Only SAPI5 is accepted here. Unlike the Google and Azure paths, the refresh below is not
        // wrapped, so an exception from it propagates with SAPI5 still registered.
        if (voiceType != VoiceType.SAPI5)
        {
            throw new ArgumentOutOfRangeException(string.Format("Unsupported voice type {0}", voiceType));
        }

        var playVoiceSystem = new SapiVoiceProvider();
        playVoiceSystem.VoiceStart += OnVoiceStarted;
        playVoiceSystem.VoiceCompleted += OnVoiceCompleted;
        activeEngines.Add(voiceType, playVoiceSystem);

        await RefreshVoicesAsync();
        return true;
    }

    public async Task<bool> StartAzureEngineAsync(string credential, string endpoint)
    {
        if (activeEngines.ContainsKey(VoiceType.MicrosoftAzure))
        {
            throw new InvalidVoiceException(VoiceType.MicrosoftAzure);
        }

        var playVoiceMicrosoft = new AzureSpeechProvider(credential, endpoint);
        playVoiceMicrosoft.VoiceStart += OnVoiceStarted;
        playVoiceMicrosoft.VoiceCompleted += OnVoiceCompleted;
        activeEngines.Add(VoiceType.MicrosoftAzure, playVoiceMicrosoft);

        try
        {
            await RefreshVoicesAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Speaker. Error Init Microsoft.");
            // Azure catches every exception, so any refresh failure rolls the registration back.
            activeEngines.Remove(VoiceType.MicrosoftAzure);
            playVoiceMicrosoft.VoiceStart -= OnVoiceStarted;
            playVoiceMicrosoft.VoiceCompleted -= OnVoiceCompleted;
            return false;
        }

        return true;
    }
}
