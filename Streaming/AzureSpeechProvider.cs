/*
 * Synthesizes speech through the Azure Speech SDK and plays it locally. GetVoicesAsync fetches the
 * service's voice list, keeps the raw VoiceInfo objects in _voices and returns them wrapped and
 * sorted by name. The chosen VoiceInfo later comes back on SpeechItem.VoiceSource. Speak blocks on
 * SpeakAsync, which builds SSML from the item's text, pitch and rate, synthesizes it into memory,
 * stores the PCM bytes and format on the item, and hands a buffered provider to the inherited
 * PlayOnDefaultDevice.
 */
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using NAudio.Wave;
using Serilog;
using Speaker.Enums;
using Speaker.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;

internal class AzureSpeechProvider : SpeechPlayer
{
    private readonly string _subscriptionKey;
    private readonly string _region;

    /// <summary>
    /// Filled only by GetVoicesAsync, and each call replaces the whole list.
    /// </summary>
    private List<Microsoft.CognitiveServices.Speech.VoiceInfo> _voices;

    public AzureSpeechProvider(string subscriptionKey, string region)
    {
        CurrentVoice = VoiceType.MicrosoftAzure;
        _subscriptionKey = subscriptionKey;
        _region = region;
    }

    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        using SpeechSynthesizer synthesizer = new SpeechSynthesizer(SpeechConfig.FromSubscription(_subscriptionKey, _region));
        SynthesisVoicesResult voicesResult = await synthesizer.GetVoicesAsync("");
        _voices = voicesResult.Voices.ToList();
        List<VoiceDescriptor> list = new List<VoiceDescriptor>();
        list.AddRange((from voice in _voices
                       select new VoiceDescriptor(voice) into descriptor
                       orderby descriptor.Name
                       select descriptor));
        return list;
    }

    public override void Speak(SpeechItem item)
    {
        WaitForTask(SpeakAsync(item));
    }

    internal async Task SpeakAsync(SpeechItem item)
    {
        // VoiceSource must hold a VoiceInfo, such as one from GetVoicesAsync; anything else makes
        // voice null, and the next lines throw NullReferenceException.
        var voice = item.VoiceSource as Microsoft.CognitiveServices.Speech.VoiceInfo;
        SpeechConfig config = SpeechConfig.FromSubscription(_subscriptionKey, _region);
        // This format must match the WaveFormat(48000, 16, 1) built after synthesis, because the
        // bytes are played as that format.
        config.SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat.Riff48Khz16BitMonoPcm);
        config.SpeechSynthesisVoiceName = voice.Name;
        using SpeechSynthesizer synthesizer = new SpeechSynthesizer(config, (AudioConfig)null);
        // Escaping XML special characters keeps the text from breaking the SSML markup it is
        // placed into.
        string text = SecurityElement.Escape(TextExtensions.LastWord(item.Text));
        List<string> list = new List<string>();
        // Pitch is scaled by five and clamped to -50..100. For example, Pitch 4 gives 20, and
        // Pitch -12 gives -60, which becomes -50; a result of zero adds no setting.
        double pitch = item.Pitch * 5.0;
        if (pitch != 0.0)
        {
            if (pitch < -50.0)
            {
                pitch = -50.0;
            }
            if (pitch > 100.0)
            {
                pitch = 100.0;
            }
            list.Add(Module.r<string>(-491597506) + pitch.ToString(Module.r<string>(-588117579)) + Module.r<string>(1342213500));
        }
        // This works out to (Rate - 1) * 5, clamped to -50..50. Rate 1 gives 0 and is skipped,
        // Rate 3 gives 10, and Rate 20 gives 95, which becomes 50.
        double rate = (1.0 - item.Rate) * 5.0 * -1.0;
        if (rate != 0.0)
        {
            if (rate < -50.0)
            {
                rate = -50.0;
            }
            if (rate > 50.0)
            {
                rate = 50.0;
            }
            list.Add(Module.s<string>(-82063637) + rate.ToString(Module.q<string>(1055202048)) + Module.o<string>(-2032963560));
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(Module.s<string>(-1899183147) + voice.Locale + Module.s<string>(1457540657));
        stringBuilder.Append(Module.p<string>(-901222662) + voice.ShortName + Module.r<string>(859683516));
        // With no pitch or rate settings, the text is inserted without the extra wrapper.
        if (list.Count > 0)
        {
            string prosody = string.Join(Module.q<string>(-1343510620), list);
            stringBuilder.Append(Module.s<string>(836390697) + prosody + Module.q<string>(-452172072));
            stringBuilder.Append(text);
            stringBuilder.Append(Module.s<string>(1840753717));
        }
        else
        {
            stringBuilder.Append(text);
        }
        stringBuilder.Append(Module.q<string>(-1502061014));
        stringBuilder.Append(Module.r<string>(-925902644));
        // The finished markup and its lengths are recorded on the item before synthesis, so they
        // are set even when synthesis then fails.
        item.Label = stringBuilder.ToString();
        item.TextLength = item.Text.Length;
        item.MarkupLength = stringBuilder.Length;
        SpeechSynthesisResult result = await synthesizer.SpeakSsmlAsync(stringBuilder.ToString());
        // Any outcome other than completed audio throws ProcessingException; only a cancellation
        // logs the SDK's error code and details first.
        if (result.Reason != ResultReason.SynthesizingAudioCompleted)
        {
            if (result.Reason == ResultReason.Canceled)
            {
                SpeechSynthesisCancellationDetails details = SpeechSynthesisCancellationDetails.FromResult(result);
                Log.Debug(string.Concat(new string[]
                {
                    Module.o<string>(-1014178810),
                    item.VoiceName,
                    Module.s<string>(-1625043958),
                    voice.ShortName,
                    Module.p<string>(-1739766903)
                }));
                Log.Debug(string.Format(Module.p<string>(-1300747407), details.ErrorCode));
                Log.Debug(Module.p<string>(-1860082050) + details.ErrorDetails);
            }
            throw new ProcessingException(string.Format(Module.s<string>(-316624510), item.VoiceName, VoiceType.MicrosoftAzure, result.Reason.ToString()));
        }
        using (AudioDataStream audioStream = AudioDataStream.FromResult(result))
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] buffer = new byte[16000];
                uint bytesRead = 0u;
                // Drains the result in 16000-byte chunks until ReadData returns zero.
                while ((bytesRead = audioStream.ReadData(buffer)) > 0)
                {
                    memoryStream.Write(buffer, 0, (int)bytesRead);
                }
                byte[] audioBytes = memoryStream.ToArray();
                WaveFormat waveFormat = new WaveFormat(48000, 16, 1);
                BufferedWaveProvider bufferedWaveProvider = new BufferedWaveProvider(waveFormat);
                // Sizing the buffer to the whole clip lets AddSamples take it in one call. With
                // ReadFully false, the provider stops returning data once the clip is used up,
                // which lets playback end.
                bufferedWaveProvider.BufferLength = audioBytes.Length;
                bufferedWaveProvider.ReadFully = false;
                item.AudioFormat = waveFormat;
                item.AudioData = audioBytes;
                bufferedWaveProvider.AddSamples(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                PlayOnDefaultDevice(bufferedWaveProvider, VoiceType.MicrosoftAzure, item.DeviceId, item.Volume);
            }
        }
    }

    internal static void WaitForTask(Task task)
    {
        // Blocks the calling thread, and a failure inside the task surfaces here as an
        // AggregateException.
        task.Wait();
    }
}
