/*
 * Maps a JSON status response onto properties, with CreatedAt nullable so a missing or null
 * created_at still deserializes.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ApiStatus
{
    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("is_mature")]
    public bool IsMature { get; set; }

    [JsonProperty("success")]
    public bool Success { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }
}
