/*
 * Exception that carries only the caller's message, passed unchanged to the base.
 */
#nullable disable
using System;

namespace Speaker.Models
{
  public class ProcessingException : Exception
  {
    public ProcessingException(string message)
      : base(message)
    {
    }
  }
}
