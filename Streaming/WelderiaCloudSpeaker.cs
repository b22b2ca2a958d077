/*
 * Turns text requests into speech through a cloud client and plays it locally. One client, built
 * in the constructor, serves login, session validation, voice listing and synthesis. Speak blocks
 * on SynthesizeAsync, which maps the request's Pitch and Rate to integer speed and volume, fetches
 * audio, stores it on the request and hands a buffer to PlayOnDefaultDevice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Wave;
using Speaker.Enums;

/// <summary>
///     Welderia voice.
/// </summary>
internal class WelderiaCloudSpeaker : SpeechPlayer
{
    private readonly string _credentialId;
    private readonly string _credentialSecret;
    private readonly WelderiaCloudClient _client;

    public WelderiaCloudSpeaker(string credentialId, string credentialSecret)
    {
        _credentialId = credentialId;
        _credentialSecret = credentialSecret;
        _client = CreateClient();

        CurrentVoice = VoiceType.WelderiaCloud;
    }

    public async Task<bool> Authenticate()
    {
        return await _client.LoginAsync(_credentialId, _credentialSecret);
    }

    public async Task ValidateSessionAsync()
    {
        await _client.ValidateSessionAsync();
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        var allVoices = await _client.GetVoicesAsync().ConfigureAwait(false);
        var voices = new List<VoiceDescriptor>();
        // Wraps each client voice and orders the results by Name before copying them into the
        // returned list.
        var sorted = allVoices
            .Select(voice => new VoiceDescriptor(voice))
            .OrderBy(voice => voice.Name);
        voices.AddRange(sorted);
        return voices;
    }

    public override void Speak(SpeechItem item)
    {
        WaitForTask(SynthesizeAsync(item));
    }

    internal async Task SynthesizeAsync(SpeechItem request)
    {
        var voice = request.VoiceSource as VoiceInfo;
        // Pitch sets the speed: Pitch 1 gives 100, and Pitch 25 gives 340, which is clamped to
        // 300.
        var speed = (request.Pitch - 1d) * 10d + 100d;
        if (speed != 0d)
        {
            if (speed < 30d)
            {
                speed = 30d;
            }

            if (speed > 300d)
            {
                speed = 300d;
            }
        }

        // Rate sets the volume within 50 to 150: Rate 4 gives 120, and Rate -12 gives 40, which is
        // raised to 50.
        var volume = request.Rate * 5d + 100d;
        if (volume != 0d)
        {
            if (volume < 50d)
            {
                volume = 50d;
            }

            if (volume > 150d)
            {
                volume = 150d;
            }
        }

        request.TextLength = request.Text.Length;

        var outputStream = await _client.SynthesizeAsync(voice, request.Text, (int)speed, (int)volume);

        var outData = outputStream.ToArray();

        // The returned bytes are read as 22050 Hz, 16-bit mono PCM and stored on the request with
        // that format.
        var waveFormat = new WaveFormat(22050, 16, 1);
        request.AudioFormat = waveFormat;
        request.AudioData = outData;

        // The buffer length equals the audio size so the whole clip fits, and ReadFully false
        // makes reads stop once the buffer is drained.
        var waveBuffer = new BufferedWaveProvider(waveFormat)
        {
            BufferLength = outData.Length,
            ReadFully = false
        };

        waveBuffer.AddSamples(outData, 0, (int)outputStream.Length);

        PlayOnDefaultDevice(waveBuffer, VoiceType.WelderiaCloud, request.DeviceId, request.Volume);

        outputStream.Dispose();
    }

    internal static WelderiaCloudClient CreateClient()
    {
        return new WelderiaCloudClient();
    }

    internal static void WaitForTask(Task task)
    {
        // Blocks the caller, and faults surface wrapped in an AggregateException.
        task.Wait();
    }
}
