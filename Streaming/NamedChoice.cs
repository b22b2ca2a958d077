/*
 * Holds a name and two shared instances, Primary and Secondary, whose names come from Module
 * strings.
 */
using System;
using System.Runtime.CompilerServices;

public class NamedChoice
{
	public static readonly NamedChoice Primary = new NamedChoice(Module.o<string>(-1694934271));

	public static readonly NamedChoice Secondary = new NamedChoice(Module.p<string>(1652217834));

	internal string Value;

	public NamedChoice(string name)
	{
		Value = name;
	}

	/// <summary>
	/// Matches case-insensitively and returns the shared instance itself, so results can be
	/// compared by reference. An unmatched name gives null.
	/// </summary>
	public static NamedChoice Find(string name)
	{
		if (TextEquals(Primary.Value, name, StringComparison.OrdinalIgnoreCase))
		{
			return Primary;
		}
		if (TextEquals(Secondary.Value, name, StringComparison.OrdinalIgnoreCase))
		{
			return Secondary;
		}
		return null;
	}

	[SpecialName]
	public static NamedChoice FromString(string name)
	{
		return Find(name);
	}

	internal static bool TextEquals(string first, string second, StringComparison comparison)
	{
		return string.Equals(first, second, comparison);
	}
}
