/*
 * Turns a speech request into audio with the Windows speech synthesizer and plays it through
 * NAudio. The constructor creates one synthesizer, points it at the default audio device and reads
 * the installed voices once. GetVoicesAsync filters and sorts those voices for callers. Speak
 * selects the requested voice, builds an SSML document and renders it into a memory stream at 44.1
 * kHz, 16-bit stereo. It stores the markup, offsets and raw bytes on the item, then queues the
 * bytes in a buffered provider for playback. The many small static helpers each wrap a single
 * library call.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Speech.AudioFormat;
using System.Speech.Synthesis;
using System.Text;
using System.Threading.Tasks;
using NAudio.Wave;
using Speaker.Enums;
using Speaker.Models;

// ReSharper disable RedundantStringFormatCall

#endregion

internal class SapiVoiceProvider : SpeechPlayer
{
    /// <summary>
    /// Shared by every Speak call, which overwrites its voice, rate, volume and output target each
    /// time.
    /// </summary>
    private readonly SpeechSynthesizer _synth;

    /// <summary>
    /// Read once in the constructor, so both the voice list and the lookup in Speak see only voices
    /// installed at that moment.
    /// </summary>
    private readonly IReadOnlyCollection<InstalledVoice> voices;

    /// <summary>
    /// Speak picks one of these five names by a clamped index and writes it as text after the
    /// bookmark; it does not select a voice.
    /// </summary>
    private readonly List<string> VoiceGroups = new()
    {
        "Microsoft Mara Desktop",
        "Microsoft David Desktop",
        "Microsoft Zira Desktop",
        "Microsoft Hazel Desktop",
        "Microsoft Samantha"
    };

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SapiVoiceProvider()
    {
        // The synthesizer must exist before the output and voice calls that take it.
        _synth = CreateSynthesizer();
        ConfigureDefaultOutput(_synth);
        voices = LoadInstalledVoices(_synth);
        CurrentVoice = VoiceType.SAPI5;
    }

    /// <summary>
    /// Contains no await, so the list is built synchronously and returned as a completed task.
    /// </summary>
    public override async Task<List<VoiceDescriptor>> GetVoicesAsync()
    {
        List<VoiceDescriptor> VoicesList = new();

        // Keeps enabled voices that report a culture, drops names starting with "Microsoft Server
        // Speech", and sorts by descriptor name.
        VoicesList.AddRange(voices.Where(item => item.Enabled && item.VoiceInfo.Culture != null)
            .Where(item => !item.VoiceInfo.Name.StartsWith("Microsoft Server Speech"))
            .Select(item => new VoiceDescriptor(item.VoiceInfo))
            .OrderBy(item => item.Name));

        return VoicesList;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Speak(SpeechItem item)
    {
        // First throws InvalidOperationException when no installed voice matches the name ignoring
        // case; this happens outside the try below.
        InstalledVoice voice = voices.First(delegate(InstalledVoice _)
        {
            return _.VoiceInfo.Name.Equals(item.VoiceName, StringComparison.OrdinalIgnoreCase);
        });

        try
        {
            // Any failure while selecting is rethrown as ArgumentOutOfRangeException naming the
            // requested voice.
            SelectVoiceByName(_synth, GetVoiceName(GetVoiceInfo(voice)));
        }
        catch (Exception)
        {
            throw CreateRangeException(ConcatText("voice: ", item.VoiceName));
        }

        // Set the speaking rate using the Rate property
        SetRate(_synth, (int)item.Pitch);

        // Set the speaking volume using the Volume property
        SetVolume(_synth, 100);

        // Only the last word of the text goes into the SSML body.
        var lastWord = TextExtensions.LastWord(item.Text);

        // Create an SSML document as a string
        var s = CreateStringBuilder();

        // Add lang attribute based on other values
        var VoiceCultureInfo = GetCulture(GetVoiceInfo(voice));

        // xml:lang takes the voice culture's string form, such as "en-US".
        AppendText(s, FormatText("<speak version=\"1.0\" xmlns=\"http://www.w3.org/2001/10/synthesis\" xml:lang=\"{0}\">", VoiceCultureInfo));

        // Add name as a bookmark at the beginning of the message
        AppendText(s, ConcatThree("<bookmark mark=\"Name\"/>", VoiceGroups[Math.Clamp((int)item.Rate + 2, 0, VoiceGroups.Count - 1)], " foo"));

        // Records where the spoken text begins in the markup: the header and bookmark lengths are
        // summed, so if they total 150 characters, TextOffset is 150.
        item.TextOffset = GetBuilderLength(s);

        // Append additional SSML for the message
        AppendText(s, SecurityElement.Escape(lastWord));
        AppendText(s, "");
        AppendText(s, "</speak>");

        // Label holds the complete SSML string that is passed to SpeakSsml.
        item.Label = ToText(s);
        // The length comes from the full item.Text, not from the single escaped word that is
        // spoken.
        item.TextLength = GetTextLength(item.Text);

        using MemoryStream outputStream = CreateMemoryStream();

        // Set the synthesizer audio output to the stream
        SetOutputToStream(_synth, outputStream, CreateFormatInfo(44100, AudioBitsPerSample.Sixteen, AudioChannel.Stereo));

        // Speak the SSML document to the stream
        SpeakSsml(_synth, ToText(s));

        // Reset the stream position before the data is read from it
        SeekStream(outputStream, 0, SeekOrigin.Begin);

        // ToArray copies the whole stream, giving the rendered PCM samples in the format set for
        // SetOutputToStream.
        var bytes = GetBufferBytes(outputStream);
        // This must match the 44100 Hz, 16-bit, stereo format the synthesizer rendered with, or
        // playback speed and pitch would be wrong.
        var WaveObj = CreateWaveFormat(44100, 16, 2);

        var PlayThisSound = CreateBufferProvider(WaveObj);
        // Sized to the exact byte count so the whole clip fits in the buffer in one AddSamples
        // call.
        SetBufferLength(PlayThisSound, bytes.Length);
        // With ReadFully off, reads return only the buffered bytes, so playback can end when the
        // clip is drained instead of padding with silence.
        SetReadFully(PlayThisSound, false);

        AddSamples(PlayThisSound, bytes, 0, bytes.Length);

        // The format and bytes are kept on the item so it can be replayed or saved without
        // synthesizing again.
        item.AudioFormat = WaveObj;
        item.AudioData = bytes;
        // The item's own Volume goes to playback, while the synthesizer volume above is fixed at
        // 100.
        PlayOnDefaultDevice(PlayThisSound, VoiceType.SAPI5, item.DeviceId, item.Volume);
    }

    internal static SpeechSynthesizer CreateSynthesizer()
    {
        return new SpeechSynthesizer();
    }

    internal static void ConfigureDefaultOutput(SpeechSynthesizer synth)
    {
        synth.SetOutputToDefaultAudioDevice();
    }

    internal static System.Collections.ObjectModel.ReadOnlyCollection<InstalledVoice> LoadInstalledVoices(SpeechSynthesizer synth)
    {
        return synth.GetInstalledVoices();
    }

    internal static System.Speech.Synthesis.VoiceInfo GetVoiceInfo(InstalledVoice voice)
    {
        return voice.VoiceInfo;
    }

    internal static string GetVoiceName(System.Speech.Synthesis.VoiceInfo info)
    {
        return info.Name;
    }

    internal static void SelectVoiceByName(SpeechSynthesizer synth, string name)
    {
        synth.SelectVoice(name);
    }

    internal static string ConcatText(string first, string second)
    {
        return first + second;
    }

    internal static ArgumentOutOfRangeException CreateRangeException(string message)
    {
        return new ArgumentOutOfRangeException(message);
    }

    internal static void SetRate(SpeechSynthesizer synth, int rate)
    {
        synth.Rate = rate;
    }

    internal static void SetVolume(SpeechSynthesizer synth, int volume)
    {
        synth.Volume = volume;
    }

    internal static StringBuilder CreateStringBuilder()
    {
        return new StringBuilder();
    }

    internal static CultureInfo GetCulture(System.Speech.Synthesis.VoiceInfo info)
    {
        return info.Culture;
    }

    internal static string FormatText(string format, object arg)
    {
        return string.Format(format, arg);
    }

    internal static StringBuilder AppendText(StringBuilder builder, string text)
    {
        return builder.Append(text);
    }

    internal static string ConcatThree(string first, string second, string third)
    {
        return first + second + third;
    }

    /// <summary>
    /// For a StringBuilder, ToString returns the text built so far.
    /// </summary>
    internal static string ToText(object value)
    {
        return value.ToString();
    }

    internal static int GetTextLength(string text)
    {
        return text.Length;
    }

    internal static int GetBuilderLength(StringBuilder builder)
    {
        return builder.Length;
    }

    internal static MemoryStream CreateMemoryStream()
    {
        return new MemoryStream();
    }

    internal static SpeechAudioFormatInfo CreateFormatInfo(int samplesPerSecond, AudioBitsPerSample bitsPerSample,
        AudioChannel channel)
    {
        return new SpeechAudioFormatInfo(samplesPerSecond, bitsPerSample, channel);
    }

    internal static void SetOutputToStream(SpeechSynthesizer synth, Stream stream,
        SpeechAudioFormatInfo format)
    {
        synth.SetOutputToAudioStream(stream, format);
    }

    internal static void SpeakSsml(SpeechSynthesizer synth, string ssml)
    {
        synth.SpeakSsml(ssml);
    }

    /// <summary>
    /// Returns the new position; Speak calls it to rewind to 0 after synthesis.
    /// </summary>
    internal static long SeekStream(Stream stream, long offset, SeekOrigin origin)
    {
        return stream.Seek(offset, origin);
    }

    internal static byte[] GetBufferBytes(MemoryStream stream)
    {
        return stream.ToArray();
    }

    internal static WaveFormat CreateWaveFormat(int rate, int bits, int channels)
    {
        return new WaveFormat(rate, bits, channels);
    }

    internal static BufferedWaveProvider CreateBufferProvider(WaveFormat format)
    {
        return new BufferedWaveProvider(format);
    }

    internal static void SetBufferLength(BufferedWaveProvider provider, int length)
    {
        provider.BufferLength = length;
    }

    internal static void SetReadFully(BufferedWaveProvider provider, bool readFully)
    {
        provider.ReadFully = readFully;
    }

    internal static void AddSamples(BufferedWaveProvider provider, byte[] buffer, int offset,
        int count)
    {
        provider.AddSamples(buffer, offset, count);
    }

    /// <summary>
    /// Disposes the given object; any exception it raises propagates to the caller.
    /// </summary>
    internal static void DisposeObject(IDisposable disposable)
    {
        disposable.Dispose();
    }
}
