/*
 * Adds no members to GoalEventArgs; it passes the message and test flag straight to its base.
 */
using TwitchLib.PubSub.Models.Responses;

public class GoalDeletedArgs : GoalEventArgs
{
    public GoalDeletedArgs()
    {

    }

    public GoalDeletedArgs(CommunityPointsMessage message, bool isTest) : base(message, isTest)
    {

    }
}
