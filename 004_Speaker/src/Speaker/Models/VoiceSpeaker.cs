#nullable disable
namespace Speaker.Models
{
  public partial class VoiceSpeaker
  {
  }
}
