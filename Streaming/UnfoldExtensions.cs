/*
 * Lazily yields a seed and its successive step results while a condition holds.
 */
using System;
using System.Collections.Generic;

public static class UnfoldExtensions
{
    public static IEnumerable<T> Unfold<T>(this T seed, Func<T, T> step, Func<T, bool> condition)
    {
        // A failing seed yields nothing, since the condition is checked before each yield.
        for (var current = seed; condition(current); current = step(current))
        {
            yield return current;
        }
    }

    public static IEnumerable<T> UnfoldWhileNotNull<T>(this T seed, Func<T, T> step) where T : class
    {
        // Null ends the sequence and is never yielded.
        return Unfold(seed, step, item => item != null);
    }
}
