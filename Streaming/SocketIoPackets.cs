using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// A packet keeps the fields of the JSON object it is read from.
public class SocketPacket
{
	[JsonExtensionData]
	public IDictionary<string, JToken> Fields { get; set; }
}
public class EventPacket : SocketPacket
{
}
public class AckPacket : SocketPacket
{
}
public class BinaryEventPacket : SocketPacket
{
}
public class EventReceivedArgs : EventArgs
{
	public EventPacket Packet { get; }

	public EventReceivedArgs(EventPacket packet)
	{
		Packet = packet;
	}
}
public class AckReceivedArgs : EventArgs
{
	public AckPacket Packet { get; }

	public AckReceivedArgs(AckPacket packet)
	{
		Packet = packet;
	}
}
public class BinaryEventArgs : EventArgs
{
	public BinaryEventPacket Packet { get; }

	public BinaryEventArgs(BinaryEventPacket packet)
	{
		Packet = packet;
	}
}
