using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Represents a channel raid event.
/// </summary>
/// <seealso cref="T:System.EventArgs" />
public class RaidEventArgs : EventArgs
{
  /// <summary>
  /// Initializes a new instance of the <see cref="T:RaidEventArgs" /> class.
  /// </summary>
  public RaidEventArgs() { }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public RaidEventArgs(RaidPayload raid, bool isTest)
  {
    EventDateTime = DateTime.Now;
    Id = Guid.Parse(raid.data.event_id);
    Kind = raid.type;
    Viewers = raid.data.Viewers;
    TargetUserId = raid.data.user_id;
    TargetUsername = raid.data.user_name;
    TargetDisplayName = raid.data.display_name;
    TargetProfileImage = ReplaceText(ReplaceText(raid.data.image_url, "300x300", "150x150"), "5eeb9f98-9bcb-43bf-9bc1-95cee08fb41b", "3bcf1df6-a5c6-4dae-a703-eec2ee4bb5fe");
    IsTest = isTest;
  }

  /// <summary>
  /// Gets the Datetime when this event was received.
  /// </summary>
  [JsonProperty("dateTime")]
  public DateTime EventDateTime { get; set; }

  /// <summary>
  /// Gets the unique event ID.
  /// </summary>
  [JsonProperty("id")]
  public Guid Id { get; set; }

  /// <summary>
  /// Gets the raid events type.
  /// </summary>
  [JsonProperty("type")]
  public RaidState Kind { get; set; }

  /// <summary>
  /// Gets the number of viewers.
  /// </summary>
  [JsonProperty("viewers")]
  public int Viewers { get; set; }

  /// <summary>
  /// Gets the target user ID.
  /// </summary>
  [JsonProperty("targetUserId")]
  public string TargetUserId { get; set; }

  /// <summary>
  /// Gets the target user name.
  /// </summary>
  [JsonProperty("targetUsername")]
  public string TargetUsername { get; set; }

  /// <summary>
  /// Gets the target display name.
  /// </summary>
  [JsonProperty("targetDisplayName")]
  public string TargetDisplayName { get; set; }

  /// <summary>
  /// Gets the target profile image URL.
  /// </summary>
  [JsonProperty("targetProfileImage")]
  public string TargetProfileImage { get; set; }

  /// <summary>
  /// Gets a value indicating whether this is a test event.
  /// </summary>
  [JsonProperty("isTest")]
  public bool IsTest { get; set; }

  internal static string ReplaceText(string text, string castTo, string replaceWith)
  {
    return text.Replace(castTo, replaceWith);
  }
}
