using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class RedemptionNotification : EventBase
{
    /// <summary>
    /// Message type
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// Data about this message
    /// </summary>
    [JsonProperty("data")]
    public RedemptionInfo Data { get; set; }
}
