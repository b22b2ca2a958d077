using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CommunityGoal
{
    /// <summary>
    /// Goal ID
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>
    /// CHannel ID
    /// </summary>
    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    /// <summary>
    /// Title of the goal
    /// </summary>
    [JsonProperty("title")]
    public string Title { get; set; }

    /// <summary>
    /// Description of the goal
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// Is it in stock or not
    /// </summary>
    [JsonProperty("is_in_stock")]
    public bool IsInStock { get; set; }

    /// <summary>
    /// Goal amount
    /// </summary>
    [JsonProperty("goal_amount")]
    public int GoalAmount { get; set; }

    /// <summary>
    /// How much points were contributed
    /// </summary>
    [JsonProperty("points_contributed")]
    public int PointsContributed { get; set; }

    /// <summary>
    /// Status of the goal
    /// </summary>
    [JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// How long should this goal exist?
    /// </summary>
    [JsonProperty("duration_days")]
    public int DurationDays { get; set; }
}
