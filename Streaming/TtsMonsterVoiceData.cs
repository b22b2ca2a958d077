/// <summary>
/// Holds one voice's service id and display name; GetName returns Name.
/// </summary>
public class TtsMonsterVoiceData
{
    public string VoiceId { get; set; }
    public string Name { get; set; }

    public string GetName()
    {
        return Name;
    }
}
