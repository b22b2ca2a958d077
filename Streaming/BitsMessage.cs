/*
 * Bits event whose payload is read from the JSON "data" field.
 */
using Newtonsoft.Json;

public class BitsMessage : EventBase {
    [JsonProperty("data")]
    public BitsMessageData Data { get; set; }
}
