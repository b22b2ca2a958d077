/*
 * Describes a package by name, version and image URL; Name and Version are get-only, so only the
 * constructor can assign them.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class PackageInfo
{
    [JsonProperty("name")]
    public string Name { get; }

    [JsonProperty("version")]
    public string Version { get; }

    [JsonProperty("imageUrl")]
    public string ImageUrl { get; protected set; }

    public PackageInfo(string name, string version, string imageUrl)
    {
        this.Name = name;
        this.Version = version;
        this.ImageUrl = imageUrl;
    }
}
