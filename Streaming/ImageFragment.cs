/*
 * A text fragment whose Type and ImageUrl are supplied by the caller instead of being set by a
 * subclass.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ImageFragment : TextFragment
{
    public ImageFragment() {}

    public ImageFragment(string type, string name, string imageUrl, int startIndex, int endIndex) : base(name, startIndex, endIndex)
    {
        this.Type = type;
        this.ImageUrl = imageUrl;
    }
}
