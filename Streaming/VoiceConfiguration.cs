/*
 * Pairs an Amazon Polly voice with an engine looked up from its name.
 */
using Amazon.Polly;
using Amazon.Polly.Model;

public class VoiceConfiguration
{
  public Voice SelectedVoice;
  public Engine SelectedEngine;
  public VoiceConfiguration(Voice voice, string engineName)
  {
    this.SelectedVoice = voice;
    this.SelectedEngine = FindEngine(engineName);
  }

  /// <summary>
  /// Maps the engine name to the SDK's Engine constant.
  /// </summary>
  internal static Engine FindEngine(string name)
  {
    return Engine.FindValue(name);
  }
}
