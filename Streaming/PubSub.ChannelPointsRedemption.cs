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

    public RewardCreatedArgs(CommunityPointsMessage b)
    {
        DateTime = b.Data.Timestamp;
       ChannelId = b.Data.Reward.ChannelId;
      Cost = b.Data.Reward.Cost;
     RewardId = b.Data.Reward.Id;
     Title = b.Data.Reward.Title;
        Prompt = b.Data.Reward.Prompt;
       InputRequired = b.Data.Reward.IsUserInputRequired;
      GlobalCooldown = b.Data.Reward.GlobalCooldown?.GlobalCooldownSeconds ?? 0;
    }
}
