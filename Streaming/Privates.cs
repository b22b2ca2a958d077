using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

public class VoiceInfo
{
	[JsonProperty("name")]
	public string Name
	{
		get;
		set;
	}

	[JsonProperty("id")]
	public string Id
	{
		get;
		set;
	}

	[JsonProperty("engine")]
	public string Engine
	{
		get;
		set;
	}

	[JsonProperty("language")]
	public string Language
	{
		get;
		set;
	}

	[JsonProperty("locale")]
	public string Locale
	{
		get;
		set;
	}

	[JsonProperty("gender")]
	public int Gender
	{
		get;
		set;
	}
}

public class NamedChoice
{
	public static readonly NamedChoice Primary = new NamedChoice(Module.o<string>(-1694934271));

	public static readonly NamedChoice Secondary = new NamedChoice(Module.p<string>(1652217834));

	internal string Value;

	public NamedChoice(string name)
	{
		Value = name;
	}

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

public static class SequenceExtensions
{
	public static IEnumerable<T0> IterateWhile<T0>(this T0 source, Func<T0, T0> step, Func<T0, bool> predicate)
	{
		T0 current = source;
		while (predicate(current))
		{
			yield return current;
			current = step(current);
		}
	}

	public static IEnumerable<T0> IterateWhileNotNull<T0>(this T0 source, Func<T0, T0> step) where T0 : class
	{
		return IterateWhile(source, step, (T0 x) => x != null);
	}
}
