/*
 * Carries a user's id, login name, display name and test flag as event data. The data is either
 * copied from a UserPayload or set through the properties, which use camelCase JSON keys.
 */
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
		/// <summary>
		/// payload must be non-null. Unlike the goal event types, this constructor takes the test
		/// flag from the payload itself.
		/// </summary>
		public UserEventArgs(UserPayload payload)
		{
			UserId = payload.UserId;
			UserName = payload.Username;
			DisplayName = payload.DisplayName;
			IsTest = payload.IsTest;
		}
	}
}
