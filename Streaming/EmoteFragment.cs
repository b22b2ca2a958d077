/*
 * A text fragment for an emote, identified by Id, whose image URL is built from that Id.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

[Serializable]
public class EmoteFragment : TextFragment
{
    [JsonProperty("id")]
    public string Id { get; private set; }

    public EmoteFragment() {}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EmoteFragment(string id, string name, int startIndex, int endIndex) : base(name, startIndex, endIndex)
    {
        this.Id = id;
        // The id sits between two strings, so a null id leaves just the two strings joined
        // together.
        this.ImageUrl = Module.q<string>(-1736303223) + id + Module.q<string>(101238813);
    }
}
