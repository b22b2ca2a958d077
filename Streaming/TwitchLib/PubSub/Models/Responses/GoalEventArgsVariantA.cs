namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalEventArgsVariantA : GoalEventArgs
	{
		public GoalEventArgsVariantA()
		{
		}
		public GoalEventArgsVariantA(EventMessage2 message, bool isTest)
			: base(message, isTest)
		{
		}
	}
}
