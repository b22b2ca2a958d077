/*
 * Builds event arguments for a newly created channel-points reward by copying the message
 * timestamp and the fields of message.Data.Reward. The JsonProperty attributes set the names
 * Newtonsoft.Json uses for each property. The empty constructor allows an instance to be created
 * without a message.
 */
using Newtonsoft.Json;
using System;

public class RewardCreatedArgs : EventArgs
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
    [JsonProperty("globalCooldown")]
    public int GlobalCooldown { get; set; }

    public RewardCreatedArgs()
    {

    }

    /// <summary>
    /// Data and Data.Reward must be non-null, because they are dereferenced with no check.
    /// </summary>
    public RewardCreatedArgs(CommunityPointsMessage message)
    {
        DateTime = message.Data.Timestamp;
       ChannelId = message.Data.Reward.ChannelId;
      Cost = message.Data.Reward.Cost;
     RewardId = message.Data.Reward.Id;
     Title = message.Data.Reward.Title;
        Prompt = message.Data.Reward.Prompt;
       InputRequired = message.Data.Reward.IsUserInputRequired;
      // When a reward has no GlobalCooldown object, the cooldown is stored as 0 instead of
      // throwing. For example, a null cooldown gives 0 and a 30-second cooldown gives 30.
      GlobalCooldown = message.Data.Reward.GlobalCooldown?.GlobalCooldownSeconds ?? 0;
    }
}
