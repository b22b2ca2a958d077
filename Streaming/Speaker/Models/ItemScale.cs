#nullable disable
namespace Speaker.Models
{
  public class ItemScale
  {
    private double width;
    private double height;
    private double depth;
    private readonly VoiceDescriptor voice;

    public string SourceName => this.voice.Name;

    public double Width
    {
      get => this.width;
      set => this.width = value;
    }

    public double Height
    {
      get => this.height;
      set => this.height = value;
    }

    public double Depth
    {
      get => this.depth;
      set => this.depth = value;
    }

    public ItemScale(
      VoiceDescriptor voice,
      double width = 1.0,
      double height = 1.0,
      double depth = 1.0)
    {
      this.voice = voice;
      this.Width = width;
      this.Height = height;
      this.Depth = depth;
    }
  }
}
