/*
 * Defines JSON.NET shapes for the inner messages of several Twitch PubSub topics, plus empty
 * classes that only fill type slots. Each message is deserialized into one of these and then read
 * by an event argument constructor, as ShoutoutEvent does with ShoutoutMessage. Properties marked
 * JsonProperty bind to the key they name. PredictionPayload instead relies on its lowercase
 * property names matching the keys. JsonIgnore members are either computed or set only from code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TwitchLib.PubSub.Models.Responses;

// The inner messages of Twitch PubSub topics, with the members that the event arguments' constructors read.

internal static class Clock
{
    /// <summary>
    /// Returns local wall-clock time rather than UTC.
    /// </summary>
    public static DateTime GetNow() => DateTime.Now;
}

/// <summary>
/// community-points-channel-v1: custom rewards and community goals.
/// </summary>
public class CommunityPointsMessage : EventBase
{
    [JsonProperty("data")]
    public CommunityPointsData Data { get; set; }
}

/// <summary>
/// One class serves every community-points message kind. Only the keys present in a given message
/// are filled; the rest stay null or default.
/// </summary>
public class CommunityPointsData
{
    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// Both new_reward and the private deleted_reward setter write here, so a deleted reward is
    /// read through Reward. If both keys appeared, the one later in the JSON would win.
    /// </summary>
    [JsonProperty("new_reward")]
    public CustomReward Reward { get; set; }

    // custom-reward-deleted sends the reward under its own key; it is read as Reward.
    [JsonProperty("deleted_reward")]
    private CustomReward DeletedReward { set => Reward = value; }

    /// <summary>
    /// Kept apart from Reward, so an update message leaves Reward null unless new_reward or
    /// deleted_reward is also present.
    /// </summary>
    [JsonProperty("updated_reward")]
    public CustomReward UpdatedReward { get; set; }

    [JsonProperty("community_goal")]
    public CommunityGoal CommunityGoal { get; set; }

    [JsonProperty("contribution")]
    public GoalContribution Contribution { get; set; }
}

public class CustomReward
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("prompt")]
    public string Prompt { get; set; }

    [JsonProperty("cost")]
    public int Cost { get; set; }

    [JsonProperty("is_user_input_required")]
    public bool IsUserInputRequired { get; set; }

    [JsonProperty("is_sub_only")]
    public bool IsSubOnly { get; set; }

    [JsonProperty("background_color")]
    public string BackgroundColor { get; set; }

    [JsonProperty("is_enabled")]
    public bool IsEnabled { get; set; }

    [JsonProperty("is_paused")]
    public bool IsPaused { get; set; }

    /// <summary>
    /// global_cooldown is a nested object, so the seconds value sits one level down in
    /// RewardCooldown.
    /// </summary>
    [JsonProperty("global_cooldown")]
    public RewardCooldown GlobalCooldown { get; set; }
}

public class RewardCooldown
{
    [JsonProperty("global_cooldown_seconds")]
    public int GlobalCooldownSeconds { get; set; }
}

public class RedemptionDetails
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("user")]
    public ParticipantUser User { get; set; }

    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    [JsonProperty("redeemed_at")]
    public DateTime DateTime { get; set; }

    [JsonProperty("reward")]
    public CustomReward Reward { get; set; }

    [JsonProperty("user_input")]
    public string UserInput { get; set; }
}

public class GoalContribution
{
    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }

    [JsonProperty("goal")]
    public CommunityGoal Goal { get; set; }

    [JsonProperty("user")]
    public ParticipantUser User { get; set; }
}

/// <summary>
/// The argument of a community goal contribution: the goal's fields, which UserDetails adds the user to.
/// </summary>
public class GoalContributionArgs : GoalEventArgs { }

/// <summary>
/// raid: raid_update_v2, raid_go_v2, raid_cancel_v2.
/// </summary>
public class RaidPayload
{
    [JsonProperty("type")]
    public string Kind { get; set; }

    /// <summary>
    /// Computed from Kind on every read and never serialized. JSON.NET fills Kind from the type
    /// key, and this property translates it.
    /// </summary>
    [JsonIgnore]
    public RaidState type
    {
        get
        {
            // The matches are exact and case-sensitive: raid_go_v2 gives Go, while RAID_GO_V2,
            // null or any other value gives Unknown.
            if (Kind == "raid_update_v2")
                return RaidState.Update;
            if (Kind == "raid_go_v2")
                return RaidState.Go;
            if (Kind == "raid_cancel_v2")
                return RaidState.Cancel;
            return RaidState.Unknown;
        }
    }

    [JsonProperty("raid")]
    public RaidDetails data { get; set; }

    /// <summary>
    /// Target fields are renamed on read; for example, target_login lands in user_name and
    /// target_profile_image in image_url.
    /// </summary>
    public class RaidDetails
    {
        [JsonProperty("id")]
        public string event_id { get; set; }

        [JsonProperty("target_id")]
        public string user_id { get; set; }

        [JsonProperty("target_login")]
        public string user_name { get; set; }

        [JsonProperty("target_display_name")]
        public string display_name { get; set; }

        [JsonProperty("target_profile_image")]
        public string image_url { get; set; }

        [JsonProperty("viewer_count")]
        public int Viewers { get; set; }
    }
}

/// <summary>
/// channel-subscribe-events-v1.
/// </summary>
public class SubscriptionPayload
{
    [JsonProperty("user_id")]
    public string UserID { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("display_name")]
    public string DisplayName { get; set; }

    [JsonProperty("channel_id")]
    public string ChannelID { get; set; }

    [JsonProperty("channel_name")]
    public string ChannelName { get; set; }

    [JsonProperty("context")]
    public string Context { get; set; }

    [JsonProperty("sub_plan")]
    public string SubPlan { get; set; }

    [JsonProperty("cumulative_months")]
    public int CumulativeMonths { get; set; }

    [JsonProperty("streak_months")]
    public int StreakMonths { get; set; }

    [JsonProperty("recipient_id")]
    public string RecipientId { get; set; }

    [JsonProperty("recipient_user_name")]
    public string RecipientUsername { get; set; }

    [JsonProperty("recipient_display_name")]
    public string RecipientDisplayName { get; set; }

    [JsonProperty("sub_message")]
    public SubscriptionMessage SubMessage { get; set; }

    public class SubscriptionMessage
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Each emote entry deserializes into an empty ChatEmote, so only the number of emotes
        /// survives.
        /// </summary>
        [JsonProperty("emotes")]
        public List<ChatEmote> Emotes { get; set; }
    }
}

public class ChatEmote { }

/// <summary>
/// shoutout: its data has the fields and names of ShoutoutEvent.
/// </summary>
public class ShoutoutMessage
{
    /// <summary>
    /// The data object uses ShoutoutEvent's own camel-case keys, such as shoutoutID, rather than
    /// snake_case.
    /// </summary>
    [JsonProperty("data")]
    public ShoutoutEvent Data { get; set; }
}

/// <summary>
/// following.
/// </summary>
public class UserPayload
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("display_name")]
    public string DisplayName { get; set; }

    /// <summary>
    /// JsonIgnore keeps this out of deserialization, so it stays false unless the receiving code
    /// sets it.
    /// </summary>
    [JsonIgnore]
    public bool IsTest { get; set; }
}

/// <summary>
/// video-playback-by-id.
/// </summary>
public class ViewerCountPayload
{
    [JsonProperty("viewers")]
    public int Viewers { get; set; }
}

/// <summary>
/// predictions-channel-v1.
/// </summary>
public class PredictionPayload
{
    /// <summary>
    /// There are no JsonProperty attributes here, so JSON.NET matches these lowercase names
    /// directly to keys such as channel_id and created_at.
    /// </summary>
    public ChangeKind type { get; set; }

    public PredictionStatus status { get; set; }

    public PredictionData data { get; set; }

    public class PredictionData
    {
        public string channel_id { get; set; }

        /// <summary>
        /// id must hold a GUID string; JSON.NET throws on any other text.
        /// </summary>
        public Guid id { get; set; }

        public DateTime created_at { get; set; }

        /// <summary>
        /// Nullable, so an absent or null ended_at or locked_at stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? ended_at { get; set; }

        public DateTime? locked_at { get; set; }

        public string title { get; set; }

        public PredictionUser created_by { get; set; }

        public PredictionUser ended_by { get; set; }

        public PredictionUser locked_by { get; set; }

        public int prediction_window_seconds { get; set; }

        public List<PredictionOutcome> outcomes { get; set; }
    }
}

/// <summary>
/// PredictionUser, PredictionOutcome and Poll have no members, so every field of their JSON is
/// dropped.
/// </summary>
public class PredictionUser { }

public class PredictionOutcome { }

public class Poll { }
