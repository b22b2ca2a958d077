/*
 * Plain settings object that Newtonsoft.Json fills from snake_case JSON keys; keys missing from
 * the JSON leave the numbers at zero and the id and list null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class AdConfig
{
    [JsonProperty("jitter_buckets")]
    public int JitterBuckets { get; set; }
    
    [JsonProperty("jitter_time")]
    public int JitterTime { get; set; }
    
    [JsonProperty("warmup_time")]
    public int WarmupTime { get; set; }
    
    [JsonProperty("commercial_id")]
    public string CommercialId { get; set; }
    
    [JsonProperty("weighted_buckets")]
    public List<int> WeightedBuckets { get; set; }
}
