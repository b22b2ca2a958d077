using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class ModerationEvent : EventBase
{
    /// <summary>
    /// Type of action that the moderator took
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// Body of the moderation action.
    /// </summary>
    [JsonProperty("data")]
    public ModerationData Data { get; set; }

    /// <summary>
    /// The action the user took on the channel
    /// </summary>
    [JsonIgnore]
    public ModerationKind Action
    {
        get
        {
            if (IsModerationType(Type, "vip_added"))
                return ModerationKind.VipAdded;
            if (IsModerationType(Type, "moderator_added"))
                return ModerationKind.ModeratorAdded;
            if (IsModerationType(Type, "moderation_action"))
                return ModerationKind.ModerationAction;
            if (IsModerationType(Type, "chat_channel_moderation"))
                return ModerationKind.ChatChannelModeration;
            return ModerationKind.Unknown;
        }
    }

    internal static bool IsModerationType(string value, string expected)
    {
        return value == expected;
    }
}
