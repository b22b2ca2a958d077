/// <summary>
/// Two enums name packet kinds; declaration order gives each member its implicit value, zero
/// through six.
/// </summary>
public enum SocketPacketType
{
    Connected,
    Disconnected,
    Event,
    Ack,
    Error,
    BinaryEvent,
    BinaryAck
}
public enum EnginePacketType
{
    Open,
    Close,
    Ping,
    Pong,
    Message,
    Upgrade,
    Noop
}
