/*
 * Models a JSON event as a raw type string plus a data payload. Two computed views are kept out of
 * serialization: Status maps the type string onto PollStatus, and Poll reads through Data.
 */
using Newtonsoft.Json;

public class EventMessage : EventBase
{
    private const string CreateTypeName = "<create>";
    private const string UpdateTypeName = "<update>";
    private const string CompleteTypeName = "<complete>";
    private const string TerminateTypeName = "<terminate>";
    private const string ArchiveTypeName = "<archive>";

    [JsonIgnore]
    public PollStatus Status
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            // The type is checked against each known name by exact, case-sensitive string
            // equality, in order.
            string text = Type;
            if (text == CreateTypeName)
            {
                return PollStatus.Create;
            }
            if (text == UpdateTypeName)
            {
                return PollStatus.Update;
            }
            if (text == CompleteTypeName)
            {
                return PollStatus.Complete;
            }
            if (text == TerminateTypeName)
            {
                return PollStatus.Terminate;
            }
            if (text == ArchiveTypeName)
            {
                return PollStatus.Archive;
            }
            // A null, missing or unrecognized type string falls through to here.
            return PollStatus.Unknown;
        }
    }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonIgnore]
    public Poll Poll
    {
        get
        {
            // Throws NullReferenceException when the message had no data object.
            return Data.Poll;
        }
    }

    [JsonProperty("data")]
    public EventData Data { get; set; }
}
