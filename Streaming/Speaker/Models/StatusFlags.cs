/*
 * Plain mutable holder of two playback flags and a counter. It enforces no rule linking them, so
 * callers must keep them consistent.
 */
#nullable disable
namespace Speaker.Models
{
  public class StatusFlags
  {
    private bool isCurrentStopped;
    private bool hasCancelledPending;
    private int cancelledCount;

    public bool IsCurrentStopped
    {
      get => this.isCurrentStopped;
      set => this.isCurrentStopped = value;
    }

    public bool HasCancelledPending
    {
      get => this.hasCancelledPending;
      set => this.hasCancelledPending = value;
    }

    public int CancelledCount
    {
      get => this.cancelledCount;
      set => this.cancelledCount = value;
    }
  }
}
