/// <summary>
/// Plain property bag for a voice model: its identifiers, language, flags and vote counts. Nothing
/// here derives Quality from Likes and Dislikes or checks their totals.
/// </summary>
public class VoiceModel
{
    public string Category { get; set; }
    public string DisplayName { get; set; }
    public string Name { get; set; }
    public string Language { get; set; }
    public string Locale { get; set; }
    public string VoiceModelUuid { get; set; }
    public string ModelId { get; set; }
    public bool Controls { get; set; }
    public bool IsActive { get; set; }
    public bool IsPrimary { get; set; }
    public bool IsPrivate { get; set; }
    public long TotalVotes { get; set; }
    public long Likes { get; set; }
    public long Dislikes { get; set; }
    public int Quality { get; set; }
}
