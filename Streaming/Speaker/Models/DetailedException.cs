/*
 * Exception whose message always gets a fixed suffix appended, telling the user to enable the
 * voices in voice settings and see the readme.
 */
#nullable disable
using System;
using System.Runtime.CompilerServices;

namespace Speaker.Models
{
  public class DetailedException : Exception
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DetailedException(string message)
      : base(message + " Please enable the uTTS voices in voice settings. See for GitHub readme https://github.com/example-owner/Speaker")
    {
    }
  }
}
