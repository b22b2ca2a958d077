/// <summary>
/// Poll lifecycle states numbered 0 to 5, with Unknown as the zero default.
/// </summary>
public enum PollStatus : int
{
	Unknown = 0,
	Create = 1,
	Update = 2,
	Terminate = 3,
	Complete = 4,
	Archive = 5,
}
