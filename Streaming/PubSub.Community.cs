using TwitchLib.PubSub.Models.Responses;

public class BoundEventArgs : GoalEventArgs
{
    public BoundEventArgs()
    {

    }

    public BoundEventArgs(EventMessage2 b, bool returnNulls) : base(b, returnNulls)
    {

    }
}
