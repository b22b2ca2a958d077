/// <summary>
/// Empty base type with no members, which EventMessage derives from.
/// </summary>
public class EventBase
{
}
