/*
 * Carries one piece of text to be spoken, together with its voice, rate, volume, pitch, SSML flag
 * and optional target device, as a mutable request object. The constructor gives each instance a
 * new Guid and a UTC creation time. The voice name, provider and source are read through the
 * stored VoiceDescriptor and are not copied. ToString renders a one-line summary from a format
 * template.
 */
using Speaker.Enums;
using System;
using static RuntimeAccelerator;

// Ignore Spelling: nullable

public class SpeechItem
{
    /// <summary>
    /// This is assigned only by the constructor and never replaced. A null voice passed there makes
    /// VoiceName, Provider and VoiceSource throw when they are read.
    /// </summary>
    private readonly VoiceDescriptor _voice;

    public DateTime CreatedAt { get; private set; }
    public Guid Id { get; private set; }
    public Guid? DeviceId { get; set; }
    public string Text { get; set; }
    public string Label { get; set; }
    public string VoiceName => _voice.Name;
    public VoiceType Provider => _voice.Provider;
    internal object VoiceSource => _voice.Source;
    public double Rate { get; set; }
    public float Volume { get; set; }
    public double Pitch { get; set; }
    public bool IsSsml { get; set; }
    public string Filename { get; set; }
    public object UserData { get; set; }
    public int TextLength { get; set; }
    public int MaximumWaitingStreamQueueCount { get; set; }
    public int MarkupLength { get; set; }
    public int TextOffset { get; set; }
    public string ErrorMessage { get; set; }
    internal bool IsCancelled { get; set; }
    public NAudio.Wave.WaveFormat AudioFormat { get; set; }
    public byte[] AudioData { get; set; }

    public SpeechItem(
        string text, bool isSsml, VoiceDescriptor voice, double rate = 1.0, float volume = 1.0f, double pitch = 1.0, Guid? deviceId = null, object userData = null)
    {
        Text = text;
        // Every construction produces a fresh identifier, so two items with identical text and
        // settings still differ by Id.
        Id = Guid.NewGuid();
        DeviceId = deviceId;
        IsSsml = isSsml;
        _voice = voice;
        Rate = rate;
        Volume = volume;
        Pitch = pitch;
        // UTC is stored so that comparing or ordering CreatedAt values does not depend on the
        // local time zone.
        CreatedAt = DateTime.UtcNow;
        UserData = userData;
    }

    public override string ToString()
    {
        // The seven arguments fill the constant template in order. A null Label and a false IsSsml
        // both contribute an empty string, so those slots vanish rather than printing "null" or
        // "False".
        return String.Format(Methods.Constant(StringConstant.SPEAKER_REQUEST_FORMAT),
            string.IsNullOrEmpty(Label) ? "" : Label,
            VoiceName,
            Provider.ToString(),
            Rate,
            Volume,
            Pitch,
            IsSsml ? Methods.Constant(StringConstant.TEXT_TRUE) : "");
    }
}
