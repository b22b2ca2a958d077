/*
 * Adds no members; both constructors pass straight through to GoalEventArgs.
 */
namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalUpdatedArgs : GoalEventArgs
	{
		public GoalUpdatedArgs()
		{
		}
		public GoalUpdatedArgs(CommunityPointsMessage message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
