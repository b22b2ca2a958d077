/*
 * Builds lazy sequences by stepping a value while a predicate holds; for example, 1 with doubling
 * while below 10 yields 1, 2, 4, 8.
 */
using System;
using System.Collections.Generic;

public static class SequenceExtensions
{
	public static IEnumerable<T> IterateWhile<T>(this T source, Func<T, T> step, Func<T, bool> predicate)
	{
		T current = source;
		while (predicate(current))
		{
			yield return current;
			current = step(current);
		}
	}

	public static IEnumerable<T> IterateWhileNotNull<T>(this T source, Func<T, T> step) where T : class
	{
		return IterateWhile(source, step, (T x) => x != null);
	}
}
