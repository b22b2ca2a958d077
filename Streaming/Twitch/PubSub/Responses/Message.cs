/*
 * Turns a nested channel-point redemption notification into a flat event-argument object, copying
 * the redemption, its reward and the redeeming user onto top-level properties. The JsonProperty
 * attributes give each property its JSON key for Newtonsoft serialization. The static helpers pull
 * identity fields from the user object.
 */
using System;
using Newtonsoft.Json;

namespace Twitch.PubSub.Responses
{
  /// <summary>
  /// Deriving from EventArgs lets an instance be passed directly as event data.
  /// </summary>
  public class Message : EventArgs
  {
    [JsonProperty("id")]
    public string RedemptionId { get; set; }
    [JsonProperty("dateTime")]
    public DateTime RedeemedAt { get; set; }
    [JsonProperty("userId")]
    public string UserId { get; set; }
    [JsonProperty("userName")]
    public string UserName { get; set; }
    [JsonProperty("displayName")]
    public string DisplayName { get; set; }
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
    [JsonProperty("userInput")]
    public string UserInput { get; set; }
    [JsonProperty("backgroundColor")]
    public string BackgroundColor { get; set; }
    [JsonProperty("enabled")]
    public bool IsEnabled { get; set; }
    [JsonProperty("paused")]
    public bool IsPaused { get; set; }
    [JsonProperty("subOnly")]
    public bool IsSubOnly { get; set; }
    [JsonProperty("globalCooldown")]
    public int GlobalCooldown { get; set; }


    /// <summary>
    /// The parameterless constructor lets Newtonsoft create an instance and then fill its
    /// properties from JSON.
    /// </summary>
    public Message() { }
    /// <summary>
    /// Precondition: data, data.Data, its Redemption, Reward and User must all be non-null, or the
    /// member access throws a NullReferenceException.
    /// </summary>
    public Message(RedemptionNotification data)
    {
      this.RedemptionId = data.Data.Redemption.Id;
      this.RedeemedAt = data.Data.Redemption.DateTime;
      this.UserId = GetUserId(data.Data.Redemption.User);
      this.UserName = GetUserName(data.Data.Redemption.User);
      this.DisplayName = GetDisplayName(data.Data.Redemption.User);
      this.ChannelId = data.Data.Redemption.ChannelId;
      this.Cost = data.Data.Redemption.Reward.Cost;
      this.RewardId = data.Data.Redemption.Reward.Id;
      this.Title = data.Data.Redemption.Reward.Title;
      this.Prompt = data.Data.Redemption.Reward.Prompt;
      this.IsInputRequired = data.Data.Redemption.Reward.IsUserInputRequired;
      this.UserInput = data.Data.Redemption.UserInput;
      this.BackgroundColor = data.Data.Redemption.Reward.BackgroundColor;
      this.IsEnabled = data.Data.Redemption.Reward.IsEnabled;
      this.IsPaused = data.Data.Redemption.Reward.IsPaused;
      this.IsSubOnly = data.Data.Redemption.Reward.IsSubOnly;
      // A missing cooldown object makes ?. yield null, and ?? turns that into 0; a cooldown of 30
      // seconds gives 30.
      this.GlobalCooldown = data.Data.Redemption.Reward.GlobalCooldown?.GlobalCooldownSeconds ?? 0;
    }

    internal static string GetUserId(ParticipantUser user)
    {
      return user.Id;
    }

    /// <summary>
    /// UserName is filled from the user's Login field, while DisplayName keeps the shown name
    /// separately.
    /// </summary>
    internal static string GetUserName(ParticipantUser user)
    {
      return user.Login;
    }

    internal static string GetDisplayName(ParticipantUser user)
    {
      return user.DisplayName;
    }
  }
}
