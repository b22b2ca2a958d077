/*
 * Fetches the voice list and synthesized speech from a TTS Monster client and plays the returned
 * audio through the shared SpeechPlayer playback. Speak blocks on SpeakAsync, which downloads the
 * audio for the item's text, stores it on the item and plays it on the item's device.
 */
using Speaker.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal class TtsMonsterSpeaker : SpeechPlayer
{
    private string _apiKey;
    private string _apiSecret;
    private readonly TtsMonsterClient _client;
    private List<TtsMonsterVoiceData> _voices;
    public TtsMonsterSpeaker(string apiKey,
        string apiSecret)
    {
        _apiKey = apiKey;
        _apiSecret = apiSecret;
        _client = new TtsMonsterClient(_apiKey,
            _apiSecret);
        CurrentVoice = VoiceType.TtsMonster;
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        _voices = await _client.GetVoicesAsync()
            .ConfigureAwait(false);
        var voices = new List<VoiceDescriptor>();
        // Voices are wrapped as descriptors and sorted by name.
        voices.AddRange(_voices.Select(voice => new VoiceDescriptor(voice))
            .OrderBy(voice => voice.Name));
        return voices;
    }

    public override void Speak(SpeechItem item)
    {
        // Blocks the caller until the download and playback call finish.
        SpeakAsync(item).Wait();
    }

    internal async Task SpeakAsync(SpeechItem item)
    {
        var voice = item.VoiceSource as TtsMonsterVoiceData;
        item.TextLength =
            item.Text.Length;
        var stream = await _client
            .GetAudioAsync(voice,
                item.Text);
        var buffer = stream.ToArray();
        // Bytes are read as raw 32 kHz, 16-bit mono PCM, so one second is 64,000 bytes.
        var format = new NAudio.Wave.WaveFormat(32000, 16, 1);
        var provider = new NAudio.Wave.BufferedWaveProvider(format);
        // The buffer is sized to the whole clip, so AddSamples can fit all of it.
        provider.BufferLength = buffer.Length;
        // With ReadFully off, reads stop once the buffered audio is used up instead of padding
        // with silence.
        provider.ReadFully = false;
        provider.AddSamples(stream.GetBuffer(), 0,
            (int)stream.Length);
        item.AudioFormat = format;
        item.AudioData = buffer;
        PlayOnDefaultDevice(provider,
            VoiceType.TtsMonster,
            item.DeviceId,
            item.Volume);
        stream.Dispose();
    }
}
