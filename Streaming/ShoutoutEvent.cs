/*
 * Shoutout event argument that JSON.NET can fill directly through its camel-case keys. It can also
 * copy every field from a ShoutoutMessage's data, rewriting the profile image size along the way.
 */
using Newtonsoft.Json;
using System;

public class ShoutoutEvent : EventArgs
{
	[JsonProperty("shoutoutID")]
	public string ShoutoutId { get; set; }

	[JsonProperty("broadcasterUserID")]
	public string BroadcasterUserId { get; set; }

	[JsonProperty("targetUserID")]
	public string TargetUserId { get; set; }

	[JsonProperty("targetLogin")]
	public string TargetLogin { get; set; }

	[JsonProperty("targetUserDisplayName")]
	public string TargetUserDisplayName { get; set; }

	[JsonProperty("targetUserPrimaryColorHex")]
	public string TargetUserPrimaryColorHex { get; set; }

	[JsonProperty("targetUserProfileImageURL")]
	public string TargetUserProfileImageUrl { get; set; }

	[JsonProperty("sourceUserID")]
	public string SourceUserId { get; set; }

	[JsonProperty("sourceLogin")]
	public string SourceLogin { get; set; }

	/// <summary>
	/// The parameterless constructor lets JSON.NET create the object before setting its properties.
	/// </summary>
	public ShoutoutEvent()
	{

	}

	public ShoutoutEvent(ShoutoutMessage m)
	{
		ShoutoutId = m.Data.ShoutoutId;

		BroadcasterUserId = m.Data.BroadcasterUserId;

		TargetUserId = m.Data.TargetUserId;
		TargetLogin = m.Data.TargetLogin;
		TargetUserDisplayName = m.Data.TargetUserDisplayName;
		TargetUserPrimaryColorHex = m.Data.TargetUserPrimaryColorHex;
		// The size placeholder becomes a fixed 300x300, so profile_image-%dx%d.png becomes
		// profile_image-300x300.png; any other image name passes through unchanged.
		TargetUserProfileImageUrl = m.Data.TargetUserProfileImageUrl.Replace( "profile_image-%dx%d.png", "profile_image-300x300.png" );

		SourceUserId = m.Data.SourceUserId;
		SourceLogin = m.Data.SourceLogin;
	}
}
