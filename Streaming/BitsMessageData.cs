/*
 * Holds one bits event as Newtonsoft.Json maps it from snake_case fields such as "bits_used" and
 * "total_bits_used". Time is parsed into a DateTime, and BadgeEntitlement maps names to counts as
 * a dictionary. Fields absent from the JSON keep their type defaults: null, 0 or false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class BitsMessageData
{
    [JsonProperty("user_name")]
    public string UserName { get; set; }
    
    [JsonProperty("user_id")]
    public string UserId { get; set; }
    
    [JsonProperty("channel_id")]
    public string ChannelId { get; set; }
    
    [JsonProperty("channel_name")]
    public string ChannelName { get; set; }
    
    [JsonProperty("time")]
    public DateTime Time { get; set; }
    
    [JsonProperty("chat_message")]
    public string ChatMessage { get; set; }
    
    [JsonProperty("bits_used")]
    public int BitsUsed { get; set; }
    
    [JsonProperty("total_bits_used")]
    public int TotalBitsUsed { get; set; }
    
    [JsonProperty("is_anonymous")]
    public bool IsAnonymous { get; set; }
    
    [JsonProperty("context")]
    public string Context { get; set; }
    
    [JsonProperty("badge_entitlement")]
    public Dictionary<string, int> BadgeEntitlement { get; set; }
}
