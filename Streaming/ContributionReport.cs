/*
 * Holds one contribution record deserialized from snake_case JSON keys. The user appears twice:
 * once as flat id, login and display-name strings, and once as a nested ParticipantUser object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ContributionReport
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_display_name")]
    public string UserDisplayName { get; set; }

    [JsonProperty("source")]
    public string Source { get; set; }

    [JsonProperty("user")]
    public ParticipantUser User { get; set; }

    [JsonProperty("progress")]
    public GoalProgress Progress { get; set; }

    /// <summary>
    /// Starts as an empty map, so a report whose JSON lacks the participations key reads as empty
    /// rather than null.
    /// </summary>
    [JsonProperty("participations")]
    public Dictionary<string, int> Participations { get; set; } = new Dictionary<string, int>();
}
