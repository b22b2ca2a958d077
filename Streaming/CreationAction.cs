/// <summary>
/// Creation actions an event can report; zero means Unknown, the default.
/// </summary>
public enum CreationAction : int
{
	Unknown = 0,
	Create = 1
}
