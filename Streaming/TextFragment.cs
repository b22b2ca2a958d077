/*
 * Base type for a span of message text running from StartIndex to EndIndex, with a name, a type
 * and an optional image URL. Subclasses add fields and may overwrite Type and ImageUrl through
 * their protected setters.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

[Serializable]
public class TextFragment
{
    [JsonProperty("type")]
    public string Type { get; protected set; }

    [JsonProperty("name")]
    public string Name { get; private set; }

    [JsonProperty("startIndex")]
    public int StartIndex { get; private set; }

    [JsonProperty("endIndex")]
    public int EndIndex { get; private set; }

    [JsonProperty("imageUrl")]
    public string ImageUrl { get; protected set; }

    /// <summary>
    /// The parameterless constructor leaves every property at its default, so deserialization fills
    /// them through the setters marked JsonProperty.
    /// </summary>
    public TextFragment() {}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextFragment(string name, int startIndex, int endIndex)
    {
        this.Type = Module.o<string>(-939983800);
        this.Name = name;
        this.StartIndex = startIndex;
        this.EndIndex = endIndex;
    }
}
