using Newtonsoft.Json;
using System;
namespace TwitchLib.PubSub.Models.Responses
{
	public class GoalEventArgs : EventArgs
	{
		private DateTime _timestamp;
		private string _channelId;
		private string _id;
		private string _title;
		private string _description;
		private bool _inStock;
		private int _amount;
		private int _contributed;
		private int _duration;
		private bool _isTest;
		[JsonProperty("dateTime")]
		public DateTime Timestamp
		{
			get
			{
				return _timestamp;
			}
			set
			{
				_timestamp = value;
			}
		}
		[JsonProperty("channelId")]
		public string ChannelId
		{
			get
			{
				return _channelId;
			}
			set
			{
				_channelId = value;
			}
		}
		[JsonProperty("id")]
		public string Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
		[JsonProperty("title")]
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}
		[JsonProperty("description")]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		[JsonProperty("inStock")]
		public bool InStock
		{
			get
			{
				return _inStock;
			}
			set
			{
				_inStock = value;
			}
		}
		[JsonProperty("amount")]
		public int Amount
		{
			get
			{
				return _amount;
			}
			set
			{
				_amount = value;
			}
		}
		[JsonProperty("contributed")]
		public int Contributed
		{
			get
			{
				return _contributed;
			}
			set
			{
				_contributed = value;
			}
		}
		[JsonProperty("duration")]
		public int Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				_duration = value;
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
		public GoalEventArgs()
		{
		}
		public GoalEventArgs(EventMessage2 message, bool isTest)
		{
			Timestamp = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._I1Qt76DJNIW6yBr8rq8czvn6u1G;
			ChannelId = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._3jSTnVCsT3Tnd6fixjTvHJNHfv;
			Id = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._ca06jGOLvfZNcq0xBwKjU96KuKH;
			Title = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._Oo8rLpZmQPsWAaEB06DMEiJ3Gzk;
			Description = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._RvO5vkHWKVLEwEWlDPCEnwx4clI;
			InStock = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._5O84w6NI0WoxU0y1TN0wrOBejdk;
			Amount = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._6fkN50kDSnEGa37YhINw2bqWjGC;
			Contributed = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._a37l8qLtsWkkTe1NNvs4YJWc2Vg;
			Duration = message._LKgfBrAgdbWZixsCqXTlYXJFAecA.CommunityGoal._Rk7eY2Oab4nWpE8bk2VcrngqCAr;
			IsTest = isTest;
		}
	}
}
