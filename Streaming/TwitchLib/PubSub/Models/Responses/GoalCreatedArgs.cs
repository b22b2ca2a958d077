namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalCreatedArgs : GoalEventArgs
	{
		public GoalCreatedArgs()
		{
		}
		public GoalCreatedArgs(EventMessage2 message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
