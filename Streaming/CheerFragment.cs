/*
 * A text fragment that carries a bit count and a color, serialized together with the base fragment
 * fields.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

[Serializable]
public class CheerFragment : TextFragment
{
    [JsonProperty("bits")]
    public int Bits { get; private set; }

    [JsonProperty("color")]
    public string Color { get; private set; }

    public CheerFragment() {}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CheerFragment(string name, int bits, string color, string imageUrl, int startIndex, int endIndex) : base(name, startIndex, endIndex)
    {
        // This runs after the base constructor, so it replaces the Type that TextFragment
        // assigned; ImageUrl is also set here, not by the base.
        this.Type = Module.o<string>(565514047);
        this.Bits = bits;
        this.Color = color;
        this.ImageUrl = imageUrl;
    }
}
