/*
 * Trims the text and splits it on single spaces. Each word beginning with '*' has that star
 * replaced by wrapping backslashes, so "*hi there" becomes "\hi\ there".
 */
#nullable disable
using System.Runtime.CompilerServices;

namespace Speaker.Models
{
  public static class TextExtensions
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string LastWord(this string text)
    {
      if (string.IsNullOrEmpty(text))
        return string.Empty;
      text = text.Trim();
      string[] words = text.Split(new char[1]
      {
        ' '
      });
      for (int index = 0; index < words.Length; ++index)
      {
        // Runs of spaces leave empty entries, which the length check skips and Join keeps.
        if (words[index].Length > 0 && words[index][0] == '*')
          words[index] = "\\" + words[index].Substring(1) + "\\";
      }
      return string.Join(" ", words);
    }
  }
}
