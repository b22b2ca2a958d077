using System;
using System.Threading.Tasks;
using Grpc.Core;
using Serilog;
using Speaker.Enums;

public partial class VoiceSpeaker
{
    public async Task<bool> StartGoogleEngineAsync(string apiKey)
    {
        if (activeVoices.ContainsKey(VoiceType.Google))
        {
            throw new InvalidVoiceException(VoiceType.Google);
        }

        var playVoiceGoogle = new GoogleTtsProvider(apiKey);
        playVoiceGoogle.AsyncPlaybackStarted += OnAsyncPlaybackStarted;
        playVoiceGoogle.VoiceUpdated += OnVoiceUpdated;
        activeVoices.Add(VoiceType.Google, playVoiceGoogle);

        try
        {
            await UpdateVoicesAsync();
        }
        catch (RpcException ex)
        {
            Log.Error("Error checking google speech API: ");
            Log.Error(ex.Status.ToString());
            activeVoices.Remove(VoiceType.Google);
            playVoiceGoogle.AsyncPlaybackStarted -= OnAsyncPlaybackStarted;
            playVoiceGoogle.VoiceUpdated -= OnVoiceUpdated;
            return false;
        }

        return true;
    }

    public async Task<bool> InitializeEngineAsync(VoiceType voiceType)
    {
        if (activeVoices.ContainsKey(voiceType))
        {
            throw new InvalidVoiceException(voiceType);
        }

        if (voiceType != VoiceType.System)
        {
            throw new ArgumentOutOfRangeException(string.Format("Unsupported voice type {0}", voiceType));
        }

        var playVoiceSystem = new SapiVoiceProvider();
        playVoiceSystem.AsyncPlaybackStarted += OnAsyncPlaybackStarted;
        playVoiceSystem.VoiceUpdated += OnVoiceUpdated;
        activeVoices.Add(voiceType, playVoiceSystem);

        await UpdateVoicesAsync();
        return true;
    }

    public async Task<bool> StartAzureEngineAsync(string credential, string endpoint)
    {
        if (activeVoices.ContainsKey(VoiceType.MicrosoftAzure))
        {
            throw new InvalidVoiceException(VoiceType.MicrosoftAzure);
        }

        var playVoiceMicrosoft = new AzureSpeechProvider(credential, endpoint);
        playVoiceMicrosoft.AsyncPlaybackStarted += OnAsyncPlaybackStarted;
        playVoiceMicrosoft.VoiceUpdated += OnVoiceUpdated;
        activeVoices.Add(VoiceType.MicrosoftAzure, playVoiceMicrosoft);

        try
        {
            await UpdateVoicesAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Speaker. Error Init Microsoft.");
            activeVoices.Remove(VoiceType.MicrosoftAzure);
            playVoiceMicrosoft.AsyncPlaybackStarted -= OnAsyncPlaybackStarted;
            playVoiceMicrosoft.VoiceUpdated -= OnVoiceUpdated;
            return false;
        }

        return true;
    }
}
