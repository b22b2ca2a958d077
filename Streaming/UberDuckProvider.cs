using NAudio.Wave;
using Speaker.Enums;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

internal class UberDuckProvider : SpeechPlayer
{
    private string apiKey;

    private string apiSecret;

    private readonly UberduckClient proto;

    private List<VoiceModel> voices;

    private int speakPriority = 85;

    public UberDuckProvider(string UberDuck_KEY_ID, string UberDuck_KEY_SECRET, int priority = 85)
    {
        this.apiKey = UberDuck_KEY_ID;
        this.apiSecret = UberDuck_KEY_SECRET;
        this.proto = CreateClient(apiKey, apiSecret);
        this.speakPriority = priority;
        this.CurrentVoice = VoiceType.UberDuck;
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        voices = await proto.ListVoicesAsync(0).ConfigureAwait(false);
        List<VoiceDescriptor> result = new List<VoiceDescriptor>();
        result.AddRange(voices
            .Where(IsOkToSpeak)
            .Select(v => new VoiceDescriptor(v))
            .OrderBy(v => v.Name));
        return result;
    }

    public override void Speak(SpeechItem dto)
    {
        Task.WaitAll(SynthesizeAsync(dto));
    }

    internal async Task SynthesizeAsync(SpeechItem dto)
    {
        dto.Priority = dto.Text.Length;
        VoiceModel voice = dto.VoiceSource as VoiceModel;
        MemoryStream stream = await proto.GenerateSpeechAsync(voice, dto.Text);
        var di = stream.ToArray();
        WaveFormat waveFormat = new WaveFormat(22050, 16, 1);
        BufferedWaveProvider bufferedWaveProvider = new BufferedWaveProvider(waveFormat);
        bufferedWaveProvider.BufferLength = di.Length;
        bufferedWaveProvider.ReadFully = false;
        bufferedWaveProvider.AddSamples(di, 0, (int)stream.Length);
        dto.AudioFormat = waveFormat;
        dto.AudioData = di;
        base.PlayOnDefaultDevice(bufferedWaveProvider, VoiceType.UberDuck, dto.DeviceId, dto.Volume);
        stream.Dispose();
    }

    private bool IsOkToSpeak(VoiceModel v) => v.Quality >= speakPriority;

    internal static UberduckClient CreateClient(string keyId, string keySecret)
    {
        return new UberduckClient(keyId, keySecret);
    }
}
