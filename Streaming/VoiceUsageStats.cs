public class VoiceUsageStats
{
    public string Voice { get; set; }
    public string VoiceModelUuid { get; set; }
    public long Likes { get; set; }
    public long Dislikes { get; set; }

    public long TotalVotes => Likes + Dislikes;

    // Share of likes in the votes, 0-100 (no votes: 0); compared with ListVoicesAsync's minimumRank.
    public int Quality => TotalVotes == 0 ? 0 : (int)(Likes * 100 / TotalVotes);
}
