/*
 * Adds no members; both constructors pass straight through to GoalEventArgs.
 */
namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalCreatedArgs : GoalEventArgs
	{
		public GoalCreatedArgs()
		{
		}
		public GoalCreatedArgs(CommunityPointsMessage message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
