/*
 * Exception for a voice type that cannot be used. Its message names the value through
 * string.Format, and VoiceType keeps it for handlers.
 */
#nullable disable
using Speaker.Enums;
using System;
using System.Runtime.CompilerServices;

namespace Speaker.Models
{
  public class InvalidVoiceException : Exception
  {
    private VoiceType voiceType;

    public VoiceType VoiceType
    {
      get => this.voiceType;
      set => this.voiceType = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public InvalidVoiceException(VoiceType voiceType)
      : base(string.Format("VoiceType '{0}' is either not installed (SAPI needs installing) or unknown", voiceType))
    {
      this.VoiceType = voiceType;
    }
  }
}
