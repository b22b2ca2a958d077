using Amazon.Polly;
using Amazon.Polly.Model;

public class VoiceConfiguration
{
  public Voice SelectedVoice;
  public Engine SelectedEngine;
  public VoiceConfiguration(Voice b, string @as)
  {
    this.SelectedVoice = b;
    this.SelectedEngine = FindEngine(@as);
  }

  internal static Engine FindEngine(string b)
  {
    return Engine.FindValue(b);
  }
}
