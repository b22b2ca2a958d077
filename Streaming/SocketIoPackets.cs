/*
 * Packet types keep the fields of a raw JSON object. Each EventArgs class wraps one packet in a
 * read-only property set by its constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// A packet keeps the fields of the JSON object it is read from.
public class SocketPacket
{
	/// <summary>
	/// JsonExtensionData gathers every property that has no matching member; with no other members,
	/// that is the whole object.
	/// </summary>
	[JsonExtensionData]
	public IDictionary<string, JToken> Fields { get; set; }
}
public class LinkingOpenedPacket : SocketPacket
{
}
public class LinkingOpenedByMultistreamPacket : SocketPacket
{
}
public class MultistreamChatPacket : SocketPacket
{
}
public class LinkingOpenedArgs : EventArgs
{
	public LinkingOpenedPacket Packet { get; }

	public LinkingOpenedArgs(LinkingOpenedPacket packet)
	{
		Packet = packet;
	}
}
public class LinkingOpenedByMultistreamArgs : EventArgs
{
	public LinkingOpenedByMultistreamPacket Packet { get; }

	public LinkingOpenedByMultistreamArgs(LinkingOpenedByMultistreamPacket packet)
	{
		Packet = packet;
	}
}
public class MultistreamChatSentArgs : EventArgs
{
	public MultistreamChatPacket Packet { get; }

	public MultistreamChatSentArgs(MultistreamChatPacket packet)
	{
		Packet = packet;
	}
}
