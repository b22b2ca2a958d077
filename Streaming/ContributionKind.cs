/// <summary>
/// Kinds of contribution event; Unknown is zero, the default value.
/// </summary>
public enum ContributionKind : int
{
	Unknown = 0,
	Donation = 1
}
