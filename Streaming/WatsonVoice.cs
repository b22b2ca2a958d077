/// <summary>
/// Holds one IBM Watson Text to Speech voice, set by the constructor in a public, writable field.
/// </summary>
public class WatsonVoice
{
    public IBM.Watson.TextToSpeech.v1.Model.Voice Voice;

    public WatsonVoice(IBM.Watson.TextToSpeech.v1.Model.Voice voice)
    {
        Voice = voice;
    }
}
