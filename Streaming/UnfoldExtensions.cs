using System;
using System.Collections.Generic;

public static class UnfoldExtensions
{
    public static IEnumerable<T0> Unfold<T0>(this T0 seed, Func<T0, T0> step, Func<T0, bool> condition)
    {
        for (var current = seed; condition(current); current = step(current))
        {
            yield return current;
        }
    }

    public static IEnumerable<T0> UnfoldWhileNotNull<T0>(this T0 seed, Func<T0, T0> step) where T0 : class
    {
        return Unfold(seed, step, item => item != null);
    }
}
