using Newtonsoft.Json;
using System;
namespace TwitchLib.PubSub.Models.Responses
{
	public class UserEventArgs : EventArgs
	{
		private string _userId;
		private string _userName;
		private string _displayName;
		private bool _isTest;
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
		[JsonProperty("isTest")]
		public bool IsTest
		{
			get
			{
				return _isTest;
			}
			set
			{
				_isTest = value;
			}
		}
		public UserEventArgs()
		{
		}
		public UserEventArgs(UserPayload payload)
		{
			UserId = payload._mjLCdFs9lJuCsTdQGkt2MGUVs7c;
			UserName = payload._9AwV7gjzUXCdl5aq8nVdf4ygvok;
			DisplayName = payload._1D8gKJG4dQDoPeABseP9flXoWuL;
			IsTest = payload._06ZaxiqgN22HXi2G7yrimsNmPzE;
		}
	}
}
