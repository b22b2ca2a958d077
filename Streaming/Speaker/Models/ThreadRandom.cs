/*
 * Gives each thread its own lazily created Random, so callers never share one instance across
 * threads.
 */
#nullable disable
using System;
using System.Threading;

namespace Speaker.Models
{
  internal static class ThreadRandom
  {
    [ThreadStatic]
    private static Random random;

    public static Random Instance
    {
      get
      {
        // Mixing in the thread id gives threads created in the same tick different seeds.
        return ThreadRandom.random ?? (ThreadRandom.random = new Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId));
      }
    }
  }
}
