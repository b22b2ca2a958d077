using Newtonsoft.Json;

public class ChatMessageEnvelope : EventBase {
    [JsonProperty("data")]
    public ChatMessageData Data { get; set; }
}
