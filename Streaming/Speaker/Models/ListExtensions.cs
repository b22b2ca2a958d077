/*
 * Extension helpers for randomizing collections. Shuffle reorders a list in place using the
 * per-thread generator from ThreadRandom, while RandomElement picks one item using this class's
 * single shared generator.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Speaker.Models
{
  internal static class ListExtensions
  {
    public static void Shuffle<T>(this IList<T> list)
    {
      int count = list.Count;
      // In-place Fisher-Yates shuffle: for a count of 3, slot 2 swaps with a random index from 0
      // to 2, then slot 1 swaps with one from 0 to 1.
      while (count > 1)
      {
        --count;
        int index = ThreadRandom.Instance.Next(count + 1);
        T value = list[index];
        list[index] = list[count];
        list[count] = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static T RandomElement<T>(this IEnumerable<T> source)
    {
      // The source is enumerated twice, once here to count and again below to reach the chosen
      // index.
      int count = Enumerable.Count<T>(source);
      if (count <= 0)
        throw new ArgumentException("Could not pick a random item from collection because it contains no items");
      int index = ListExtensions.random.Next(count);
      if (index != 0)
        return Enumerable.First<T>(Enumerable.Skip<T>(source, index));
      return Enumerable.First<T>(source);
    }

    private static Random random = new Random(DateTime.UtcNow.Millisecond);
  }
}
