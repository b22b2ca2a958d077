/*
 * Builds goal-contribution event data that pairs a goal's state with the user who contributed. The
 * message constructor reads everything from Data.Contribution, taking goal values from its Goal
 * and the user from its User. It fills the inherited properties and the three user properties
 * declared here.
 */
using Newtonsoft.Json;
namespace TwitchLib.PubSub.Models.Responses
{
	public class UserDetails : GoalContributionArgs
	{
		private string _userId;
		private string _userName;
		private string _displayName;
		[JsonProperty("userId")]
		public string UserId
		{
			get
			{
				return _userId;
			}
			set
			{
				_userId = value;
			}
		}
		[JsonProperty("userName")]
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}
		[JsonProperty("displayName")]
		public string DisplayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				_displayName = value;
			}
		}
		public UserDetails()
		{
		}
		/// <summary>
		/// Data.Contribution and its Goal and User must be non-null. ChannelId comes from the
		/// contribution itself, not from its Goal.
		/// </summary>
		public UserDetails(CommunityPointsMessage message, bool isTest)
		{
			Timestamp = message.Data.Timestamp;
			ChannelId = message.Data.Contribution.ChannelId;
			Id = message.Data.Contribution.Goal.Id;
			Title = message.Data.Contribution.Goal.Title;
			Description = message.Data.Contribution.Goal.Description;
			InStock = message.Data.Contribution.Goal.IsInStock;
			Amount = message.Data.Contribution.Goal.GoalAmount;
			Contributed = message.Data.Contribution.Goal.PointsContributed;
			Duration = message.Data.Contribution.Goal.DurationDays;
			UserId = message.Data.Contribution.User.Id;
			// UserName is filled from the user's Login value.
			UserName = message.Data.Contribution.User.Login;
			DisplayName = message.Data.Contribution.User.DisplayName;
			IsTest = isTest;
		}
	}
}
