/// <summary>
/// Prediction lifecycle states and change kinds, each defaulting to Unknown at zero.
/// </summary>
public enum PredictionStatus
{
	Unknown = 0,
	Active,
	Locked,
	ResolvePending,
	Resolved,
	CancelPending,
	Canceled
}

public enum ChangeKind
{
	Unknown = 0,
	Created,
	Updated
}
