using TwitchLib.PubSub.Models.Responses;

public class GoalDeletedArgs : GoalEventArgs
{
    public GoalDeletedArgs()
    {

    }

    public GoalDeletedArgs(EventMessage2 message, bool isTest) : base(message, isTest)
    {

    }
}
