/*
 * Builds event arguments for an updated channel-points reward from the message timestamp and
 * message.Data.UpdatedReward. Besides the fields a created reward carries, it also carries the
 * background colour and the enabled, paused and subscriber-only flags. The JsonProperty attributes
 * name each property for Newtonsoft.Json, and the empty constructor creates an instance without a
 * message.
 */
using Newtonsoft.Json;
using System;

public class RewardUpdatedArgs : EventArgs
{
    [JsonProperty("dateTime")]
    public DateTime DateTime { get; set; }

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
    public bool InputRequired { get; set; }

	[JsonProperty("backgroundColor")]
    public string BackgroundColor { get; set; }

	[JsonProperty("enabled")]
    public bool Enabled { get; set; }

	[JsonProperty("paused")]
    public bool Paused { get; set; }

	[JsonProperty("subOnly")]
    public bool SubOnly { get; set; }
    [JsonProperty("globalCooldown")]
    public int GlobalCooldown { get; set; }

    public RewardUpdatedArgs()
    {

    }

    /// <summary>
    /// Reads Data.UpdatedReward rather than Data.Reward, so it expects an update message. Data and
    /// UpdatedReward must be non-null, because they are dereferenced directly.
    /// </summary>
    public RewardUpdatedArgs(CommunityPointsMessage message)
    {
        DateTime = message.Data.Timestamp;
        ChannelId = message.Data.UpdatedReward.ChannelId;
      Cost = message.Data.UpdatedReward.Cost;
     RewardId = message.Data.UpdatedReward.Id;
     Title = message.Data.UpdatedReward.Title;
        Prompt = message.Data.UpdatedReward.Prompt;
       InputRequired = message.Data.UpdatedReward.IsUserInputRequired;
      BackgroundColor = message.Data.UpdatedReward.BackgroundColor;
     Enabled = message.Data.UpdatedReward.IsEnabled;
      Paused = message.Data.UpdatedReward.IsPaused;
         SubOnly = message.Data.UpdatedReward.IsSubOnly;
      // A missing cooldown object maps to 0 seconds here too.
      GlobalCooldown = message.Data.UpdatedReward.GlobalCooldown?.GlobalCooldownSeconds ?? 0;
    }
}
