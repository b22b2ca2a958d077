/*
 * Deserialization shape for a typed message whose data payload is an AdConfig.
 */
using Newtonsoft.Json;

public class MessageEnvelope : EventBase {
    [JsonProperty("type")]
    public string EnvelopeType { get; set; }

    [JsonProperty("data")]
    public AdConfig Data { get; set; }
}
