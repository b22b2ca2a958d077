using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class ChannelUpdateEvent : EventBase
{
    /// <summary>
    /// Sending channel
    /// </summary>
    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    /// <summary>
    /// Type of message
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// The channel where the message is desitined for
    /// </summary>
    [JsonProperty("channel")]
    public string Channel { get; set; }

    /// <summary>
    /// The old status
    /// </summary>
    [JsonProperty("old_status")]
    public string OldStatus { get; set; }

    [JsonProperty("status")]
    public string Status;

    /// <summary>
    /// New game
    /// </summary>
    [JsonProperty("game")]
    public string Game { get; set; }

    /// <summary>
    /// Old game
    /// </summary>
    [JsonProperty("old_game")]
    public string OldGame { get; set; }

    /// <summary>
    /// Old game ID
    /// </summary>
    [JsonProperty("old_game_id")]
    public string OldGameId { get; set; }

    /// <summary>
    /// New game ID
    /// </summary>
    [JsonProperty("game_id")]
    public string GameId { get; set; }
}
