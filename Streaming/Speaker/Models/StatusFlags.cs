#nullable disable
namespace Speaker.Models
{
  public class StatusFlags
  {
    private bool isReady;
    private bool isActive;
    private int priority;

    public bool IsReady
    {
      get => this.isReady;
      set => this.isReady = value;
    }

    public bool IsActive
    {
      get => this.isActive;
      set => this.isActive = value;
    }

    public int Priority
    {
      get => this.priority;
      set => this.priority = value;
    }
  }
}
