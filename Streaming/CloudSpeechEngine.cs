/*
 * Speaks text with CereVoice Cloud voices through a CerevoiceClient. ValidateCredentialsAsync logs
 * in and places the bearer token on the client that the later voice and speech requests use.
 * Speech text is built as markup, synthesized remotely and played as 16-bit mono audio.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using NAudio.Wave;
using Speaker.Enums;
using Speaker.Models;

internal class CloudSpeechEngine : SpeechPlayer
{
    private readonly string _userName;

    private readonly string _password;

    private readonly CerevoiceClient _cereVoiceCloudManager;

    public CloudSpeechEngine(string userName, string password)
    {
        _userName = userName;
        _password = password;
        CurrentVoice = VoiceType.CereVoiceCloud;
        _cereVoiceCloudManager = new CerevoiceClient();
    }

    public async Task<bool> ValidateCredentialsAsync()
    {
        return await _cereVoiceCloudManager.AuthenticateAsync(_userName, _password);
    }

    public async Task LogoutAsync()
    {
        await _cereVoiceCloudManager.LogoutAsync();
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        // Each ClsVoicesInfo becomes a VoiceDescriptor, and the list is sorted by Name.
        var voiceList = await _cereVoiceCloudManager.ListVoicesAsync().ConfigureAwait(false);

        var details = new List<VoiceDescriptor>();

        var sorted = voiceList.Select(v => new VoiceDescriptor(v)).OrderBy(v => v.Name);
        details.AddRange(sorted);

        return details;
    }

    public override void Speak(SpeechItem input)
    {
        // Blocks until speaking finishes, so a failure surfaces wrapped in an AggregateException.
        SpeakAsync(input).Wait();
    }

    internal async Task SpeakAsync(SpeechItem input)
    {
        // VoiceSource must hold a ClsVoicesInfo; any other type gives null here, and the call
        // fails once the voice is used.
        var voice = input.VoiceSource as ClsVoicesInfo;
        // Only the result of TextExtensions.LastWord is spoken, escaped so that XML special
        // characters cannot break the markup.
        string text = SecurityElement.Escape(TextExtensions.LastWord(input.Text));

        var list = new List<string>();

        // Pitch 0 gives 100 and adds no setting, while Pitch 4 gives 120. The value is then held
        // within -190 to 200.
        double pitch = 100d + input.Pitch * 5d;

        if (pitch != 100d)
        {
            if (pitch < -190d)
            {
                pitch = -190d;
            }
            else if (pitch > 200d)
            {
                pitch = 200d;
            }

            // The pitch entry is the clamped value, formatted with a format string from Module and
            // framed by two other Module strings.
            list.Add(Module.r<string>(-491597506) + pitch.ToString(Module.s<string>(-1129381000)) + Module.q<string>(1708715005));
        }

        // Rate 1 gives 0 and adds no setting, while Rate 3 gives (1 - 3) * 5 * -1 = 10. The value
        // is held within -100 to 100.
        double rate = (1d - input.Rate) * 5d * -1d;

        if (rate != 0d)
        {
            if (rate < -100d)
            {
                rate = -100d;
            }
            else if (rate > 100d)
            {
                rate = 100d;
            }

            list.Add(Module.o<string>(-798113426) + rate.ToString(Module.o<string>(409728535)) + Module.s<string>(-1727365775));
        }

        var contents = new StringBuilder();
        contents.Append(Module.o<string>(-1951939041));

        // When there are settings, they are joined by a Module separator and the escaped text is
        // wrapped in an element built from them; otherwise the text goes in bare. Both paths share
        // the same outer opening and closing strings.
        if (list.Count > 0)
        {
            string settings = string.Join(Module.p<string>(736981367), list);
            contents.Append(Module.q<string>(1780494725) + settings + Module.r<string>(-395218195));
            contents.Append(text);
            contents.Append(Module.p<string>(-1879982000));
        }
        else
        {
            contents.Append(text);
        }

        contents.Append(Module.s<string>(-1449850559));

        // The item records the markup that was sent, the plain text length and the markup length.
        input.Label        = contents.ToString();
        input.TextLength   = input.Text.Length;
        input.MarkupLength = contents.Length;

        MemoryStream buffer = await _cereVoiceCloudManager.GenerateSpeech(voice, input.Label);
        var bytes = buffer.ToArray();
        input.AudioData = bytes;

        // The format uses the voice's stored sample rate, the same one sent in the request, with
        // 16-bit mono samples.
        WaveFormat waveFormat  = new WaveFormat(voice.AvailableSampleRates, 16, 1);
        var        waveProvide = new BufferedWaveProvider(waveFormat);
        input.AudioFormat = waveFormat;

        // Sizing the buffer to the byte count lets all samples fit. ReadFully false makes reads
        // stop once the buffer is drained instead of padding with silence.
        waveProvide.BufferLength = bytes.Length;
        waveProvide.ReadFully    = false;

        // GetBuffer can be longer than the data, so only buffer.Length bytes are added.
        waveProvide.AddSamples(buffer.GetBuffer(), 0, (int) buffer.Length);

        PlayOnDefaultDevice(waveProvide, VoiceType.CereVoiceCloud, input.DeviceId, input.Volume);
        buffer.Dispose();
    }
}
