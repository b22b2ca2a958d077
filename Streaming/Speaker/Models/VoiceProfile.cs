/*
 * Pairs a voice with volume, pitch and speed multipliers, which default to 1.0 and are stored
 * without range checks.
 */
#nullable disable
namespace Speaker.Models
{
  public class VoiceProfile
  {
    private double volume;
    private double pitch;
    private double speed;
    private readonly VoiceDescriptor voice;

    /// <summary>
    /// Read on demand from the held voice, so a profile built with a null voice throws here.
    /// </summary>
    public string VoiceName => this.voice.Name;

    public double Volume
    {
      get => this.volume;
      set => this.volume = value;
    }

    public double Pitch
    {
      get => this.pitch;
      set => this.pitch = value;
    }

    public double Speed
    {
      get => this.speed;
      set => this.speed = value;
    }

    public VoiceProfile(
      VoiceDescriptor voice,
      double volume = 1.0,
      double pitch = 1.0,
      double speed = 1.0)
    {
      this.voice = voice;
      this.Volume = volume;
      this.Pitch = pitch;
      this.Speed = speed;
    }
  }
}
