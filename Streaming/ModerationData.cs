using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

/// <summary>
/// Body of the moderation action
/// </summary>
public class ModerationData
{
    /// <summary>
    /// Channels ID affected by this action
    /// </summary>
    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    /// <summary>
    /// The target user of the action
    /// </summary>
    [JsonProperty("target_user_id")]
    public string TargetUserId { get; set; }

    /// <summary>
    /// The target users login
    /// </summary>
    [JsonProperty("target_user_login")]
    public string TargetUserLogin { get; set; }

    /// <summary>
    /// When did the action happen?
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    /// <summary>
    /// The moderator user ID
    /// </summary>
    [JsonProperty("created_by_user_id")]
    public string CreatedByUserId { get; set; }

    /// <summary>
    /// The moderator
    /// </summary>
    [JsonProperty("created_by")]
    public string CreatedBy { get; set; }

    /// <summary>
    /// Type of moderation action
    /// </summary>
    [JsonProperty("moderation_action")]
    public string ModerationAction { get; set; }

    /// <summary>
    /// arguments passed wit the command
    /// </summary>
    [JsonProperty("args")]
    public List<string> Args { get; set; }

    /// <summary>
    /// Type of message
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }
}
