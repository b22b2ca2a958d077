/*
 * Body carried in RedemptionNotification.Data: a timestamp and the redemption details, mapped from
 * JSON keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class RedemptionInfo
{
    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty("redemption")]
    public RedemptionDetails Redemption { get; set; }
}
