/*
 * Event arguments describing one channel-points reward, flattened from a CommunityPointsMessage
 * and serialized under camelCase JSON names. The copying constructor reads the reward fields from
 * data.Data.Reward and the time from data.Data.Timestamp.
 */
using System;
using Newtonsoft.Json;

namespace Twitch.PubSub.Responses
{
  public class RewardDeletedArgs : EventArgs
  {
    /// <summary>
    /// Serialized as dateTime even though the property is UpdatedAt; it holds the message
    /// timestamp.
    /// </summary>
    [JsonProperty("dateTime")]
    public DateTime UpdatedAt { get; set; }
    [JsonProperty("channelId")]
    public string ChannelId { get; set; }
    [JsonProperty("cost")]
    public int Cost { get; set; }
    [JsonProperty("rewardId")]
    public string RewardId { get; set; }
    [JsonProperty("title")]
    public string Title { get; set; }
    [JsonProperty("prompt")]
    public string Prompt { get; set; }
    [JsonProperty("inputRequired")]
    public bool IsInputRequired { get; set; }
    [JsonProperty("backgroundColor")]
    public string BackgroundColor { get; set; }
    [JsonProperty("enabled")]
    public bool Enabled { get; set; }
    [JsonProperty("paused")]
    public bool IsPaused { get; set; }
    [JsonProperty("subOnly")]
    public bool IsSubOnly { get; set; }
    [JsonProperty("globalCooldown")]
    public int GlobalCooldown { get; set; }


    public RewardDeletedArgs() { }
    /// <summary>
    /// Needs data, data.Data and data.Data.Reward to be non-null; only GlobalCooldown tolerates a
    /// missing object.
    /// </summary>
    public RewardDeletedArgs(CommunityPointsMessage data)
    {
      this.UpdatedAt = data.Data.Timestamp;
      this.ChannelId = data.Data.Reward.ChannelId;
      this.Cost = data.Data.Reward.Cost;
      this.RewardId = data.Data.Reward.Id;
      this.Title = data.Data.Reward.Title;
      this.Prompt = data.Data.Reward.Prompt;
      this.IsInputRequired = data.Data.Reward.IsUserInputRequired;
      this.BackgroundColor = data.Data.Reward.BackgroundColor;
      this.Enabled = data.Data.Reward.IsEnabled;
      this.IsPaused = data.Data.Reward.IsPaused;
      this.IsSubOnly = data.Data.Reward.IsSubOnly;
      // A reward without a cooldown object gets 0 seconds instead of throwing.
      this.GlobalCooldown = data.Data.Reward.GlobalCooldown?.GlobalCooldownSeconds ?? 0;
    }
  }
}
