/// <summary>
/// Kinds of moderation change, with Unknown as the zero default value.
/// </summary>
public enum ModerationKind : int
{
	Unknown = 0,
	VipAdded = 1,
	ModeratorAdded = 2,
	ModerationAction = 3,
	ChatChannelModeration = 4
}
