/*
 * Turns a raw subscription payload into an event-args object whose properties serialize under
 * camelCase JSON names. The payload constructor copies identity and recipient fields directly,
 * parses the context text into SubscriptionKind, maps the plan code onto a tier, and unwraps the
 * nested message text and emotes. The parameterless constructor leaves every property at its
 * default so the object can be filled by deserialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public enum SubscriptionKind : int
{
	Sub = 0,
	Resub = 1,
	Subgift = 2,
	Anonsubgift = 3,
	Resubgift = 4,
	Anonresubgift = 5,
	Extendsub = 6
}

public class SubscriptionEvent : EventArgs
{
	[JsonProperty( "userId" )]
	public string UserId { get; set; }

	[JsonProperty( "userName" )]
	public string UserName { get; set; }

	[JsonProperty( "displayName" )]
	public string DisplayName { get; set; }

	[JsonProperty( "channelId" )]
	public string ChannelID { get; set; }

	[JsonProperty( "channelName" )]
	public string ChannelName { get; set; }

	[JsonProperty( "context" )]
	public SubscriptionKind Context { get; set; } // sub etc.

	[JsonProperty( "tier" )]
	public SubscriptionTier Tier { get; set; }

	[JsonProperty( "cumulativeMonths" )]
	public int CumulativeMonths { get; set; }

	[JsonProperty( "streakMonths" )]
	public int StreakMonths { get; set; }

	[JsonProperty( "recipientId" )]
	public string RecipientId { get; set; }

	[JsonProperty( "recipientUserName" )]
	public string RecipientUserName { get; set; }

	[JsonProperty( "recipientDisplayName" )]
	public string RecipientDisplayName { get; set; }

	[JsonProperty( "message" )]
	public string Message { get; set; }

	[JsonProperty( "emotes" )]
	public List<ChatEmote> Emotes { get; set; }

	/// <summary>
	/// Lets Newtonsoft.Json create an instance before filling the attributed properties.
	/// </summary>
	public SubscriptionEvent()
	{

	}

	public SubscriptionEvent(SubscriptionPayload m)
	{
		UserId = m.UserID;
		UserName = m.UserName;
		DisplayName = m.DisplayName;
		ChannelID = m.ChannelID;
		ChannelName = m.ChannelName;

		// The parse ignores case, so "resubgift" becomes Resubgift; text that names no member
		// throws rather than falling back to a default.
		Context = (SubscriptionKind)System.Enum.Parse( typeof( SubscriptionKind ), m.Context, true );

		// Only "Prime", "1000", "2000" and "3000" are mapped; any other plan leaves Tier at its
		// default value.
		var tier = m.SubPlan;
		if( tier == "Prime" )
		{
			Tier = SubscriptionTier.Prime;
		}
		else if( tier == "1000" )
		{
			Tier = SubscriptionTier.Tier1;
		}
		else if( tier == "2000" )
		{
			Tier = SubscriptionTier.Tier2;
		}
		else if( tier == "3000" )
		{
			Tier = SubscriptionTier.Tier3;
		}

		CumulativeMonths = m.CumulativeMonths;
		StreakMonths = m.StreakMonths;

		RecipientId = m.RecipientId;
		RecipientUserName = m.RecipientUsername;
		RecipientDisplayName = m.RecipientDisplayName;

		// SubMessage must be non-null here, since both Message and Emotes are read through it.
		Message = m.SubMessage.Message;

		Emotes = m.SubMessage.Emotes;
	}
}
