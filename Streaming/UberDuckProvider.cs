/*
 * Speech player that gets its voices and audio from UberduckClient. GetVoicesAsync fetches the
 * active voices, keeps those whose Quality reaches minimumQuality and returns them sorted by name.
 * It also leaves the raw list in the voices field. Speak blocks on SynthesizeAsync, which fetches
 * audio for the item's text, treats it as raw PCM, stores it on the SpeechItem and hands it to the
 * base class for playback.
 */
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

    private readonly UberduckClient client;

    private List<VoiceModel> voices;

    private int minimumQuality = 85;

    public UberDuckProvider(string keyId, string keySecret, int minimumQuality = 85)
    {
        this.apiKey = keyId;
        this.apiSecret = keySecret;
        this.client = CreateClient(apiKey, apiSecret);
        this.minimumQuality = minimumQuality;
        this.CurrentVoice = VoiceType.UberDuck;
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        // Rank 0 turns off the client's own quality filter; filtering happens below through
        // IsOkToSpeak instead.
        voices = await client.ListVoicesAsync(0).ConfigureAwait(false);
        List<VoiceDescriptor> result = new List<VoiceDescriptor>();
        result.AddRange(voices
            .Where(IsOkToSpeak)
            .Select(v => new VoiceDescriptor(v))
            .OrderBy(v => v.Name));
        return result;
    }

    public override void Speak(SpeechItem dto)
    {
        // Blocks the calling thread until SynthesizeAsync completes; a failure surfaces wrapped in
        // AggregateException.
        Task.WaitAll(SynthesizeAsync(dto));
    }

    internal async Task SynthesizeAsync(SpeechItem dto)
    {
        dto.TextLength = dto.Text.Length;
        VoiceModel voice = dto.VoiceSource as VoiceModel;
        MemoryStream stream = await client.GenerateSpeechAsync(voice, dto.Text);
        var bytes = stream.ToArray();
        // No header is parsed: the bytes are taken as 22050 Hz, 16-bit mono, so one second of
        // audio is 44100 bytes.
        WaveFormat waveFormat = new WaveFormat(22050, 16, 1);
        BufferedWaveProvider bufferedWaveProvider = new BufferedWaveProvider(waveFormat);
        // The buffer is sized to the whole clip so AddSamples takes all of it, and ReadFully false
        // ends reads when the data runs out instead of padding with silence.
        bufferedWaveProvider.BufferLength = bytes.Length;
        bufferedWaveProvider.ReadFully = false;
        bufferedWaveProvider.AddSamples(bytes, 0, (int)stream.Length);
        dto.AudioFormat = waveFormat;
        dto.AudioData = bytes;
        base.PlayOnDefaultDevice(bufferedWaveProvider, VoiceType.UberDuck, dto.DeviceId, dto.Volume);
        stream.Dispose();
    }

    private bool IsOkToSpeak(VoiceModel v) => v.Quality >= minimumQuality;

    internal static UberduckClient CreateClient(string keyId, string keySecret)
    {
        return new UberduckClient(keyId, keySecret);
    }
}
