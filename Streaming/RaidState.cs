/// <summary>
/// Raid phase that RaidPayload.type derives from the raw type string.
/// </summary>
public enum RaidState : int
{
	Unknown = 0,
	Update = 1,
	Cancel = 2,
	Go = 3
}
