using Google.Cloud.TextToSpeech.V1;

public class VoiceHolder
{
    /// <summary>
    /// Public and reassignable; the constructor stores whatever Voice it gets, null included.
    /// </summary>
    public Voice Voice;

    public VoiceHolder(Voice voice)
    {
        Voice = voice;
    }
}
