namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalEventArgsVariantB : GoalEventArgs
	{
		public GoalEventArgsVariantB()
		{
		}
		public GoalEventArgsVariantB(EventMessage2 message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
