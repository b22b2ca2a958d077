using Newtonsoft.Json;
namespace TwitchLib.PubSub.Models.Responses
{
	public class UserDetails : UserBase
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
		public UserDetails(EventMessage2 message, bool isTest)
		{
			_43TfvYgxonIoEhda33aBojS9yRn = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._I1Qt76DJNIW6yBr8rq8czvn6u1G;
			_dN5Y91i2q2T4pVMTJ8DsSqBPFSG = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._XIpcsRjxLDDbLc1EtBCKIdRIem2;
			_jipg6In7xD01RU1PwFVhs5AL7oF = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._QRzBwwcQYMXfEM0rbaUPK4znwLo;
			_IziB6DzLtHA1CDUAnRgZIBGf9LL = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._mEyGZBjDPF8eW4c4VdYkGG1mGtd;
			_knFwtQOU7xJViDR9AskAQ3f5bXg = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._VkPsuszaVPvDgQYWt4D1ZhWjFfL;
			_0KtAQJjgKmX9If7eVVTpm5eN0Nx = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._Jxnb0eNPqxispRyPp0Fi63pnejE;
			_JXzcSLQQL4nB9BuhZT8oKxcbWxv = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._vVctOk8Zm9jJ2T4dI8ER6VgccGf;
			_uSBXgqYHlVnAKQjqkHEPUVHw1Pi = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._e32zaS9aTFLKBfDGOgF27bjQJhW;
			_ZhWQiNcYONz4987TYJM1Zw9D3Hi = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._CphAZACMt23A9Rl7HZkQ0j3e7bc._OYxrdqEMQQfGTofRjNPakEqTI0d;
			UserId = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._TDqdU7pWV3TViuauB8Dmv6LIrtc._TtYk50dRtWGHsyFCJi8bU2xmf6f;
			UserName = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._TDqdU7pWV3TViuauB8Dmv6LIrtc._6oHuRHY3V6bFdlcZy1ucqzEmN3f;
			DisplayName = message._LKgfBrAgdbWZixsCqXTlYXJFAecA._ABqAIYQxjU7jZdgNBnjmFYbSJpP._TDqdU7pWV3TViuauB8Dmv6LIrtc._WPGwfAp3zr1sz6aYR6SISAdRP1g;
			_2kMu5YqBSQwfRt9SiL4eXKFfIsf = isTest;
		}
	}
}
