namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalUpdatedArgs : GoalEventArgs
	{
		public GoalUpdatedArgs()
		{
		}
		public GoalUpdatedArgs(EventMessage2 message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
