/*
 * Holds an event's data payload, whose only field is the poll.
 */
using Newtonsoft.Json;

public class EventData
{
    [JsonProperty("poll")]
    public Poll Poll { get; set; }
}
